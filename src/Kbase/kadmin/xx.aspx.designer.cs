namespace Kbase.kadmin
{
    public partial class xx
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
