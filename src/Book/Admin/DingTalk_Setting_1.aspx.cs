/*
 * Edits the DingTalk connection settings kept in dd_config.xml. The first GET fills the text boxes
 * from the file, and saving writes them back, then calls Dd.DdParam.DeleteToken. The key and value
 * arrays in the save handler are matched by position, so both must keep the same order.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;

namespace Book.Admin
{
    public partial class DingTalk_Setting_1 : System.Web.UI.Page
    {
        
        /// <summary>
        /// Virtual path passed to every Helper config call, so load and save both work on the same
        /// file.
        /// </summary>
        string xml = "~/app_data/dd_config.xml";
        protected void Page_Load(object sender, EventArgs e)
        {
            // Fills the boxes only on the first request, so values typed before a save are not
            // overwritten by the file's old values when the postback reaches Page_Load.
            if (!Page.IsPostBack)
            {
                DataTable dt = Helper.ReadConfigXml(xml);
                this.txt_corpid.Text = Helper.ReadConfigValue(dt, "CorpID").ToString();
                this.txt_agentId.Text = Helper.ReadConfigValue(dt, "AgentId").ToString();
                this.txt_appSecret.Text = Helper.ReadConfigValue(dt, "AppSecret").ToString();

                this.txt_appKey.Text = Helper.ReadConfigValue(dt, "AppKey").ToString();

                this.txt_Login_DingTalk_appID.Text = Helper.ReadConfigValue(dt, "Login_DingTalk_appID").ToString();
                this.txt_Login_DingTalk_appSecret.Text = Helper.ReadConfigValue(dt, "Login_DingTalk_appSecret").ToString();

                this.txt_Auto_Login_URL.Text = Helper.ReadConfigValue(dt, "Auto_Login_URL").ToString();

                // The autologin.aspx address is computed from the site, not read from the file,
                // and the same text is shown in three controls.
                this.txt_url.Text = lbl_tip3.Text = txt_url2.Text = Helper.GetFullUrl("dd/autologin.aspx");
            }
        }
        protected void btn_save_Click(object sender, EventArgs e)
        {
           
            DataTable dt = Helper.ReadConfigXml(xml);

            // Position i of key pairs with position i of value, e.g. key[1] AppKey takes
            // txt_appKey. This order differs from the load order, which does no harm as long as
            // each pair lines up.
            string[] key = { "CorpID", "AppKey", "AppSecret", "AgentId", "Login_DingTalk_appID", "Login_DingTalk_appSecret", "Auto_Login_URL" };

            string[] value = { this.txt_corpid.Text.Trim(), this.txt_appKey.Text.Trim(), this.txt_appSecret.Text.Trim(), this.txt_agentId.Text.Trim(),this.txt_Login_DingTalk_appID.Text.Trim(),this.txt_Login_DingTalk_appSecret.Text.Trim(),this.txt_Auto_Login_URL.Text.Trim() };

            Helper.UpdateConfigValue(xml, dt, key, value);


            // DeleteToken runs after the write on every save, even when no value changed.
            Dd.DdParam.DeleteToken();

            Helper.Result(this, "操作成功");
        }
    }
}
