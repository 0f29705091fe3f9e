namespace Kbase.admin
{
    public partial class Default
    {
        protected global::System.Web.UI.WebControls.Label lb_path;
        protected global::System.Web.UI.WebControls.Label lt_copyright;
        protected global::System.Web.UI.WebControls.TextBox txt_companyname;
        protected global::System.Web.UI.WebControls.Button btn_companyname;
    }
}
