/*
 * Loads and saves the Qywx connection settings kept in ~/app_data/qywx_config.xml. On the first
 * request the text boxes are filled from that XML table, and the labels show the auto-login page
 * URL and the current host. On save, the five keys are written back from the trimmed boxes and
 * QywxParam.DeleteToken is called afterwards.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;


namespace helpdesk.Admin
{
    public partial class Qywx_Setting_1 : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

            // Fill only on the first request, so on postback the values the user typed reach
            // btn_save_Click intact.
            if (!Page.IsPostBack)
            {
                DataTable dt = Helper.ReadConfigXml("~/app_data/qywx_config.xml");
                txt_corpid.Text = Helper.ReadConfigValue(dt, "CorpID").ToString();

                txt_secret.Text = Helper.ReadConfigValue(dt, "Secret").ToString();
                txt_agentId.Text = Helper.ReadConfigValue(dt, "AgentId").ToString();
                txt_appSecret.Text = Helper.ReadConfigValue(dt, "AppSecret").ToString();

                txt_return_url.Text = Helper.ReadConfigValue(dt, "Auto_Login_URL").ToString();

                lbl_url2.Text = lbl_return_url.Text = Helper.GetFullUrl("wx/AutoLogin_Qywx.aspx");

                string h = HttpContext.Current.Request.Url.Host;
                string h1 = HttpContext.Current.Request.Url.Host + ":" + HttpContext.Current.Request.Url.Port.ToString();

                // Port 80 is left out, so a request on port 8080 shows "host:8080" and one on port
                // 80 shows just "host".
                lbl_host.Text = HttpContext.Current.Request.Url.Port == 80 ? h : h1;
                lbl_host2.Text = lbl_host.Text;


            }
        }
        protected void btn_save_Click(object sender, EventArgs e)
        {

            DataTable dtSetting = Helper.ReadConfigXml("~/app_data/qywx_config.xml");

            // keys and values are paired by index, so both arrays must stay in the same order.
            string[] keys = { "CorpID", "Secret", "AgentId", "AppSecret", "Auto_Login_URL" };
            string[] values = { txt_corpid.Text.Trim(), txt_secret.Text.Trim(),   txt_agentId.Text.Trim() ,  txt_appSecret.Text.Trim(), txt_return_url.Text.Trim() };
            Helper.UpdateConfigValue("~/app_data/qywx_config.xml", dtSetting, keys, values);

            // Runs only after the XML has been updated with the new values.
            QywxParam.DeleteToken();

            Helper.Result(this , "操作成功");



        }
    }
}
