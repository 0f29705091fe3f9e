namespace Kbase.kadmin
{
    public partial class xls
    {
        protected global::System.Web.UI.WebControls.PlaceHolder ph_op;
    }
}
