namespace Kbase.kadmin
{
    public partial class _default
    {
        protected global::System.Web.UI.WebControls.ListView ListView1;
        protected global::System.Web.UI.WebControls.DataPager DataPager1;
    }
}
