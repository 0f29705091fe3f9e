namespace Kbase.admin
{
    public partial class Kb_article
    {
        protected global::System.Web.UI.WebControls.DropDownList ddl_cat;
        protected global::System.Web.UI.WebControls.ListView list1;
        protected global::System.Web.UI.WebControls.DataPager DataPager1;
        protected global::System.Web.UI.WebControls.DropDownList ddl_cat2;
        protected global::System.Web.UI.WebControls.Button btn_move;
    }
}
