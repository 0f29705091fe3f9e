/*
 * Takes an image posted as a base64 form value and decodes it. It saves the bytes under a
 * per-month uploads folder with a new GUID name and writes back the saved file's URL. A value with
 * no comma gets an empty body.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace helpdesk.m.ajax
{
    public partial class save : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            string imgurl;
            string data;


            string base64 = Request["base64"] ?? "";

            if (base64.Contains(","))
            {
                // Takes the text between the first and second comma, so a data URL such as
                // "data:image/png;base64,AAAA" yields just "AAAA".
                data = base64.Split(',')[1];
                imgurl = processImg(data);
                Response.Write(imgurl);
            }
            else Response.Write("");







        }

        public string processImg(string imgdata)
        {
            string strurl = DNHelper.AppHelper.GetAppPath() + "uploads/" + DateTime.Now.ToString("yyyy-MM") + "/";
            string dir = System.Web.HttpContext.Current.Server.MapPath(strurl);

            if (!System.IO.Directory.Exists(dir))
            {
                System.IO.Directory.CreateDirectory(dir);
            }
            byte[] data = Convert.FromBase64String(imgdata);

            // Every saved file gets the .jpg extension, whatever format the decoded bytes are.
            string fileName = Guid.NewGuid() + ".jpg";//图片名称
            string imgurl = strurl + fileName;
            using (System.IO.FileStream file = new System.IO.FileStream(Server.MapPath(imgurl), System.IO.FileMode.OpenOrCreate))
            {
                file.Write(data, 0, data.Length);
                file.Flush();
            }

            return imgurl;
        }
    }
}
