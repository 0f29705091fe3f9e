namespace Portal.Portal
{
    public partial class Popup
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.HiddenField hf_types;
        protected global::System.Web.UI.WebControls.TextBox txtAD;
        protected global::System.Web.UI.WebControls.Button Search;
        protected global::Dotnetcms.Controls.xMover BhMover1;
        protected global::System.Web.UI.WebControls.Button Close;
    }
}
