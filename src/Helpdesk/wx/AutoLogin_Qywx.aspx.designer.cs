namespace helpdesk.wx
{
    public partial class AutoLogin_Qywx
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
