namespace Kbase.admin
{
    public partial class setting_dbback
    {
        protected global::System.Web.UI.WebControls.Button Button1;
    }
}
