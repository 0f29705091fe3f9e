namespace Helpdesk.Admin
{
    public partial class DB_Tool
    {
        protected global::System.Web.UI.WebControls.Button btn_back;

        protected global::System.Web.UI.WebControls.Button btn_del;

        protected global::System.Web.UI.WebControls.Button btn_install;

        protected global::System.Web.UI.WebControls.Button btn_clear;
    }
}
