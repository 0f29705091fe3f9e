namespace admin.admin
{
    public partial class UserTb_Qywx
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.Label lbl_result;
    }
}
