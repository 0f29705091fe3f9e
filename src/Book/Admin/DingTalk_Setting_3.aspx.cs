/*
 * Toggles the is_dd_notice web.config flag, stored as "1" or "0", and sends a test notice through
 * DdHelper.SendNotice to the user typed in txt_toUser.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Dd;

namespace Book.Admin
{
    public partial class DingTalk_Setting_3 : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            

            if (!Page.IsPostBack)
            {
                // Any stored value other than "1" leaves the box unchecked.
                this.cb_wx_notice.Checked = Helper.GetWebconfig("is_dd_notice") == "1";
            }
        }

        protected void btn_save_Click(object sender, EventArgs e)
        {
            
            Helper.UpdateWebconfig("is_dd_notice", this.cb_wx_notice.Checked ? "1" : "0");


            Dd.DdParam.DeleteToken();
         
            Helper.Result(this, "操作成功");
        }

        protected void btn_test_Click(object sender, EventArgs e)
        {
            // The mm:ss suffix makes each test message differ, so repeated tests can be told
            // apart.
            DdHelper.SendNotice(txt_toUser.Text, "示例Helpdesk测试", "您好，如果您能收到此消息，说明钉钉配置正确，发送 " + System.DateTime.Now.ToString("mm:ss"), "Helpdesk", "http://www.helpdesk-demo.example");           
           
            Helper.Result(this, "请到钉钉里查看通知");
        }

        
    }
}
