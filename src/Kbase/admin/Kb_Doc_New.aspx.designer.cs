namespace Kbase.admin
{
    public partial class Kb_Doc_New
    {
        protected global::System.Web.UI.HtmlControls.HtmlInputText catname;
        protected global::System.Web.UI.WebControls.DropDownList ddl_cat;
        protected global::Dotnet.Controls.HtmlEdit contents;
        protected global::System.Web.UI.WebControls.Panel pnl_add;
        protected global::System.Web.UI.WebControls.Panel pnl_edit;
    }
}
