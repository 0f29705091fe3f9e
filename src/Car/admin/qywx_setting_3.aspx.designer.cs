namespace Car.admin
{
    public partial class qywx_setting_3
    {
        protected global::System.Web.UI.WebControls.TextBox txt_url;

        protected global::System.Web.UI.WebControls.TextBox txt_token;

        protected global::System.Web.UI.WebControls.TextBox txt_aes;

        protected global::System.Web.UI.WebControls.Button btn_save;
    }
}
