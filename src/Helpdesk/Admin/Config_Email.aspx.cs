/*
 * Lets an administrator edit the SMTP mail settings in the shared email.xml file and the
 * issendmail switch. On load it redirects to Config_Email_EWS.aspx unless isusenetsendmail is "1",
 * and saving sets that flag to "1". First loads fill the form through Read. Save and Test both
 * call Update first, so the test mail uses the values shown on screen.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data; using System.Net;
using System.Net.Mail;
using DNHelper;
namespace Helpdesk.Admin
{
    public partial class Config_Email : AdmBase
    {

        public string xmlpath = "~/app_data/email.xml";
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Helper.GetWebconfig("isusenetsendmail") == "1")
            {
            }
            else
            {
                //不能用
                Response.Redirect("Config_Email_EWS.aspx");
            }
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
            
            txt_username.Text = Helper.ReadConfigValue(dt, "username").ToString();
            txt_pwd.Text = Helper.ReadConfigValue(dt, "password").ToString();
            txt_smtp.Text = Helper.ReadConfigValue(dt, "smtp").ToString();
            txt_mail.Text = Helper.ReadConfigValue(dt, "mail").ToString();
            txt_friendlyname.Text = Helper.ReadConfigValue(dt, "friendlyname").ToString();
            txt_port.Text = Helper.ReadConfigValue(dt, "port").ToString();
            // The ssl flag is stored as the text "1" or "0"; any other stored value shows as
            // unchecked.
            cb_isssl.Checked = (Helper.ReadConfigValue(dt, "isssl").ToString() == "1");
            txt_organizer.Text = Helper.ReadConfigValue(dt, "organizer").ToString();
        }
        /// <summary>
        /// Writes rows 0-7 of the first table by position, so the xml must keep its row order. Row
        /// 7 holds the organizer, which the EWS page also writes. Unlike the EWS page, this always
        /// overwrites the password row, even when the box is empty.
        /// </summary>
        protected void Update()
        {
            System.Data.DataSet ds = Helper.Readxml(xmlpath);
            ds.Tables[0].Rows[0][1] = txt_username.Text;
            ds.Tables[0].Rows[1][1] = txt_pwd.Text;
            ds.Tables[0].Rows[2][1] = txt_smtp.Text;
            ds.Tables[0].Rows[3][1] = txt_mail.Text;
            ds.Tables[0].Rows[4][1] = txt_friendlyname.Text;
            ds.Tables[0].Rows[5][1] = txt_port.Text;
            ds.Tables[0].Rows[6][1] = cb_isssl.Checked?"1":"0";
            ds.Tables[0].Rows[7][1] = txt_organizer.Text;
            ds.WriteXml(Server.MapPath(xmlpath));
        }
        protected void save_Click(object sender, EventArgs e)
        {
            Update();
            Helper.UpdateWebconfig("issendmail", cb_issendmail.Checked ? "1" : "0");
            Helper.UpdateWebconfig("isusenetsendmail", "1");
            Helper.Result(this, "操作成功");
        }



        /// <summary>
        /// 测试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void test_Click(object sender, EventArgs e)
        {
            Update();
            Helper.SendmailViaNet(txt_testemail.Text, "预定测试邮件", "您收到此邮件说明邮件配置正确");
                Helper.Result(this, "系统已经发送邮件，请检测收件箱");
        }

        protected void lb_switch_Click(object sender, EventArgs e)
        {
            // Setting the flag to "0" before redirecting is what lets the EWS page's load check
            // pass instead of sending the user back.
            Helper.UpdateWebconfig("isusenetsendmail", "0");
            Response.Redirect("Config_Email_EWS.aspx");
        }
    }
}
