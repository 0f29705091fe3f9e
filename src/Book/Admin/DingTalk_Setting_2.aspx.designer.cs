namespace Book.Admin
{
    public partial class DingTalk_Setting_2
    {
        protected global::System.Web.UI.WebControls.TextBox txt_Login_Book_Login_URL;
        protected global::System.Web.UI.WebControls.Label lbl_return_url;
        protected global::System.Web.UI.WebControls.TextBox txt_logo_img;
        protected global::System.Web.UI.WebControls.FileUpload f;
        protected global::System.Web.UI.WebControls.Button btn_upload;
        protected global::System.Web.UI.WebControls.Button btn_save;
    }
}
