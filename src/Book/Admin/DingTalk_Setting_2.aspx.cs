/*
 * Manages the login page address stored under Login_DingTalk_URL in dd_config.xml, and a logo
 * image whose path is kept in template/dd_logo_img.txt. An upload saves the image under
 * ~/template/ with a timestamp name and rewrites the text file at once. Saving the URL is a
 * separate button and does not touch the logo.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;
using System.Data.SqlClient;

namespace Book.Admin
{
    public partial class DingTalk_Setting_2 : System.Web.UI.Page
    {
        
        string xml = "~/app_data/dd_config.xml";
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                System.Data.DataTable dt = Helper.ReadConfigXml(xml);
                // The box is named Login_Book_Login_URL, but it reads and writes the
                // Login_DingTalk_URL key.
                this.txt_Login_Book_Login_URL.Text = Helper.ReadConfigValue(dt, "Login_DingTalk_URL").ToString();
                this.lbl_return_url.Text = Helper.GetFullUrl("dd/autologin.aspx");
                // The text file exists only after a first upload, so the logo box stays empty
                // until then.
                if (File.Exists(Server.MapPath("~/template/dd_logo_img.txt")))
                {
                    this.txt_logo_img.Text = File.ReadAllText(Server.MapPath("~/template/dd_logo_img.txt"), System.Text.Encoding.UTF8);
                }
            }
        }

        protected void btn_upload_Click(object sender, EventArgs e)
        {
            //文件路径 
            string url = "~/template/";
            // Creates the folder on the first upload so that SaveAs has a target directory.
            if (!Directory.Exists(Server.MapPath(url)))
            {
                Directory.CreateDirectory(Server.MapPath(url));
            }
            // The name is the current time to the second, which gives 14 digits plus .jpg whatever
            // the uploaded type. Two uploads in the same second get the same name, and the second
            // one replaces the first.
            string fileUrl =System.DateTime.Now.ToString("yyyyMMddHHmmss")+".jpg";

            //判断组件中的文本框中是否有文件路径的值 
            if (f.HasFile)
            {
                //存储文件到服务器路径 
                this.f.SaveAs(Server.MapPath(url) + fileUrl);
                // Stores the app-relative path (~/template/...) rather than the physical one, and
                // writes the same text to the file that Page_Load reads.
                this.txt_logo_img.Text = url + fileUrl;
                File.WriteAllText(Server.MapPath("~/template/dd_logo_img.txt"), this.txt_logo_img.Text, System.Text.Encoding.UTF8);
            }
        }
        protected void btn_save_Click(object sender, EventArgs e)
        {
            System.Data.DataTable dt = Helper.ReadConfigXml(xml);
            // Passes a one-element key and value pair, so only Login_DingTalk_URL is given a new
            // value.
            Helper.UpdateConfigValue(xml, dt, new string[] { "Login_DingTalk_URL" }, new string[] { this.txt_Login_Book_Login_URL.Text.Trim() });
            Dd.DdParam.DeleteToken();
            Helper.Result(this, "操作成功");
        }
    }
}
