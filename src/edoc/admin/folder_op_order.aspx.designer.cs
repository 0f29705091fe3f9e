namespace edoc.admin
{
    public partial class folder_op_order
    {
        protected global::System.Web.UI.WebControls.ListView ListView1;
    }
}
