namespace Kbase.admin
{
    public partial class Kb_Article_New
    {
        protected global::System.Web.UI.HtmlControls.HtmlInputText catname;
        protected global::System.Web.UI.WebControls.DropDownList ddl_cat;
        protected global::System.Web.UI.HtmlControls.HtmlTextArea cnts;
        protected global::System.Web.UI.WebControls.Panel pnl_add;
        protected global::System.Web.UI.WebControls.Panel pnl_edit;
    }
}
