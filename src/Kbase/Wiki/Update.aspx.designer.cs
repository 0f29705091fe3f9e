namespace Kbase.Wiki
{
    public partial class Update
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.PlaceHolder ph_op;
        protected global::System.Web.UI.WebControls.TextBox txt_title;
        protected global::System.Web.UI.WebControls.TextBox txt_tags;
        protected global::System.Web.UI.WebControls.TextBox txt_init;
    }
}
