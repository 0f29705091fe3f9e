namespace Kbase.kbase
{
    public partial class audit
    {
        protected global::System.Web.UI.WebControls.GridView gv_lists;
    }
}
