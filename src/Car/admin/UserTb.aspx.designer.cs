namespace Car.admin
{
    public partial class UserTb
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.Button tb_user;
    }
}
