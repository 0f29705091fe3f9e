namespace Book.Admin
{
    public partial class DingTalk_Setting_1
    {
        protected global::System.Web.UI.WebControls.TextBox txt_corpid;
        protected global::System.Web.UI.WebControls.TextBox txt_agentId;
        protected global::System.Web.UI.WebControls.TextBox txt_appKey;
        protected global::System.Web.UI.WebControls.TextBox txt_appSecret;
        protected global::System.Web.UI.WebControls.TextBox txt_url;
        protected global::System.Web.UI.WebControls.TextBox txt_url2;
        protected global::System.Web.UI.WebControls.TextBox txt_Login_DingTalk_appID;
        protected global::System.Web.UI.WebControls.TextBox txt_Login_DingTalk_appSecret;
        protected global::System.Web.UI.WebControls.TextBox txt_Auto_Login_URL;
        protected global::System.Web.UI.WebControls.Label lbl_tip3;
        protected global::System.Web.UI.WebControls.Button btn_save;
    }
}
