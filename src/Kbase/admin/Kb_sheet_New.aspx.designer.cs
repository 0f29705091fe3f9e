namespace Kbase.admin
{
    public partial class Kb_sheet_New
    {
        protected global::System.Web.UI.WebControls.DropDownList ddl_cat2;
        protected global::System.Web.UI.WebControls.TextBox txt_selcatid;
        protected global::System.Web.UI.HtmlControls.HtmlInputText catname;
        protected global::System.Web.UI.WebControls.Panel pnl_add;
        protected global::System.Web.UI.WebControls.Panel pnl_edit;
        protected global::System.Web.UI.WebControls.PlaceHolder config_new;
        protected global::System.Web.UI.WebControls.PlaceHolder config_edit;
    }
}
