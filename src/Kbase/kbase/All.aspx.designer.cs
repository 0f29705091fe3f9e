namespace Kbase.kbase
{
    public partial class All
    {
        protected global::System.Web.UI.WebControls.ListView lv;
        protected global::System.Web.UI.WebControls.DataPager x;
        protected global::System.Web.UI.WebControls.SqlDataSource sds;
    }
}
