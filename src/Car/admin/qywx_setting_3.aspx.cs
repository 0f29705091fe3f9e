/*
 * Shows the full URL of wx/check_qywx_server.aspx and lets an admin edit the Event_Token and
 * Event_AESKey entries of app_data/qywx_config.xml. Saving writes both keys, paired by index with
 * the trimmed text boxes, and then calls QywxParam.DeleteToken.
 */
using System;
using System.Data.SqlClient;
using System.Data;


using System.Data.OleDb;

namespace Car.admin
{
    public partial class qywx_setting_3 : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Filling the boxes only on the first request keeps typed values from being
            // overwritten before btn_save_Click reads them.
            if (!this.Page.IsPostBack)
            {
                //获取域名
                string url = Helper.GetFullUrl("wx/check_qywx_server.aspx");
                txt_url.Text = url;

                // 加载配置
                DataTable tb = Helper.ReadConfigXml("~/app_data/qywx_config.xml");
                //  事件里的 token和key
                txt_token.Text = Helper.ReadConfigValue(tb, "Event_Token").ToString();
                txt_aes.Text = Helper.ReadConfigValue(tb, "Event_AESKey").ToString();
            }

        }

        protected void btn_save_Click(object sender, EventArgs e)
        {
            DataTable dt = Helper.ReadConfigXml("~/app_data/qywx_config.xml");


            string[] keys = { "Event_Token", "Event_AESKey"};
            string[] values = { txt_token.Text.Trim(), txt_aes.Text.Trim() };
            Helper.UpdateConfigValue("~/app_data/qywx_config.xml", dt, keys, values);

            // 删除access_token
            QywxParam.DeleteToken();

            Helper.Result(this, "操作成功");



        }
    }
}
