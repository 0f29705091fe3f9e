namespace Book.Admin
{
    public partial class DingTalk_Setting_3
    {
        protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox cb_wx_notice;
        protected global::System.Web.UI.WebControls.TextBox txt_toUser;
        protected global::System.Web.UI.WebControls.Button btn_test;
        protected global::System.Web.UI.WebControls.Button btn_save;
    }
}
