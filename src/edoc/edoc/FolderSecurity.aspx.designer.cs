namespace edoc.edoc
{
    public partial class FolderSecurity
    {
        protected global::System.Web.UI.WebControls.HyperLink hl_addright;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.WebControls.SqlDataSource SqlDataSource1;
        protected global::System.Web.UI.WebControls.HiddenField hf_menuid;
    }
}
