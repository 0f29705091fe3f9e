namespace Kbase.admin
{
    public partial class SelectCat
    {
        protected global::System.Web.UI.WebControls.DropDownList ddl_parent_cat;
        protected global::System.Web.UI.WebControls.PlaceHolder ph_update;
        protected global::System.Web.UI.WebControls.Button btn_add;
        protected global::System.Web.UI.WebControls.PlaceHolder ph_new;
    }
}
