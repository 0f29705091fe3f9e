namespace Kbase.kbase
{
    public partial class t
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
