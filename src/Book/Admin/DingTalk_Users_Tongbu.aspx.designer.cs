namespace Book.Admin
{
    public partial class DingTalk_Users_Tongbu
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.Button Button1;

        protected global::System.Web.UI.WebControls.Label lbl_result;
    }
}
