/*
 * Lets an administrator view and edit the EWS mail settings kept in email.xml, plus the issendmail
 * switch in web configuration. On load the page redirects to Config_Email.aspx unless
 * isusenetsendmail is "0", so only one of the two mail pages can be used at a time. First loads
 * fill the form through Read. Save and Test both write the form back through update first, so a
 * test mail always uses the values just typed.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data; using System.Net;
using System.Net.Mail;
using DNHelper;

namespace Appform.Admin
{
    public partial class Config_Email_EWS : System.Web.UI.Page
    {
        /// <summary>
        /// App-relative path, mapped with Server.MapPath on write; Config_Email uses the same file
        /// and writes rows 0-7 of it.
        /// </summary>
        public string xmlpath = "~/app_data/email.xml";
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Helper.GetWebconfig("isusenetsendmail") == "0")
            {
            }
            else
            {
                //不能用
                Response.Redirect("Config_Email.aspx");
            }
            // Filling the controls only on the first request keeps posted edits from being
            // overwritten before the click handlers read them.
            if (!this.Page.IsPostBack)
            {
                cb_issendmail.Checked = (Helper.GetWebconfig("issendmail") == "1");
                Read();
            } 
        }
        /// <summary>
        /// 读取
        /// </summary>
        public void Read()
        {
           DataTable dt = Helper.ReadConfigXml(xmlpath);
            
            
            txt_ews_username.Text = Helper.ReadConfigValue(dt, "ews_username").ToString();
            txt_ews_password.Text = Helper.ReadConfigValue(dt, "ews_password").ToString();
            txt_ews_domain.Text = Helper.ReadConfigValue(dt, "ews_domain").ToString();
            txt_ews_mail.Text = Helper.ReadConfigValue(dt, "ews_mail").ToString();
            txt_ews_exchangewebservice.Text = Helper.ReadConfigValue(dt, "ews_exchangewebservice").ToString();
            txt_organizer.Text = Helper.ReadConfigValue(dt, "organizer").ToString();
            try
            {
                // FindByValue returns null when the stored version matches no list item; the
                // exception that follows is swallowed, so the list keeps its default choice.
                string exchangeversion = Helper.ReadConfigValue(dt, "ews_exchangeversion").ToString();
                ddl_ews_exchangeversion.Items.FindByValue(exchangeversion).Selected = true;
            }
            catch { }
        }
        /// <summary>
        /// Writes by row position, not by key, so the xml must keep its row order. Rows 7-13 of the
        /// first table hold the organizer and EWS fields. An empty password box leaves row 9
        /// untouched, so saving without retyping keeps the stored password.
        /// </summary>
        public void update()
        {
            System.Data.DataSet ds = Helper.Readxml(xmlpath);
            ds.Tables[0].Rows[7][1] = txt_organizer.Text;
            ds.Tables[0].Rows[8][1] = txt_ews_username.Text;
            if (txt_ews_password.Text != "")
            {
                ds.Tables[0].Rows[9][1] = txt_ews_password.Text;
            }
            ds.Tables[0].Rows[10][1] = txt_ews_domain.Text;
            ds.Tables[0].Rows[11][1] = txt_ews_exchangewebservice.Text;
            ds.Tables[0].Rows[12][1] = ddl_ews_exchangeversion.SelectedItem.Value;
            ds.Tables[0].Rows[13][1] = txt_ews_mail.Text;
            ds.WriteXml(Server.MapPath(xmlpath));
            
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            update();
            Helper.UpdateWebconfig("issendmail", cb_issendmail.Checked ? "1" : "0");
            // Saving here also makes this page's mode the active one.
            Helper.UpdateWebconfig("isusenetsendmail", "0");
            Helper.Result(this, "保存成功");
        }

        

        /// <summary>
        /// 测试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btn_test_Click(object sender, EventArgs e)
        {
            update();
            Helper.SendmailViaEWS(txt_text.Text, "test email", "你能收到此封邮件说明邮件配置正确。");
            Helper.Result(this, "请检查邮箱");
        }

        protected void lb_switch_Click(object sender, EventArgs e)
        {
            Helper.UpdateWebconfig("isusenetsendmail", "1");
            Response.Redirect("Config_Email.aspx");
        }
    }
}
