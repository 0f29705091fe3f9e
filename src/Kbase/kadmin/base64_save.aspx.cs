/*
 * Saves a base64 data URL posted as "base64" into uploads/ plus the current year-month folder as a
 * .jpg, and writes back the virtual path.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.Text;
using System.IO;

namespace Kbase.kadmin
{
    public partial class base64_save : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

            string base64 = Request["base64"];
            // A missing parameter or one without a ',' throws here; only the text after the first
            // comma is decoded.
            base64 = base64.Split(',')[1];
            string v = SaveImg(base64);
            Response.Write(v);


        }


        /// <summary>
        /// Uses HttpContext.Current rather than page members, so it needs a live request context.
        /// </summary>
        public static string SaveImg(string base64)
        {

            string folderPath = AppHelper.GetAppPath() + "uploads/" + DateTime.Now.ToString("yyyy-MM") + "/";
            string path = HttpContext.Current.Server.MapPath(folderPath);

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            byte[] imgDataByteArray = Convert.FromBase64String(base64);
            // The name is a full GUID plus .jpg, whatever format the bytes really are.
            string fileName = Guid.NewGuid().ToString()+".jpg";
            string retPath = folderPath + fileName;

            using (FileStream fs = new FileStream(HttpContext.Current.Server.MapPath(retPath), FileMode.OpenOrCreate))
            {
                fs.Write(imgDataByteArray, 0, imgDataByteArray.Length);
                fs.Flush();
            }

            return retPath;
        }
    }
}
