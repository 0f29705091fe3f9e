namespace Kbase.kbase
{
    public partial class com
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
