/*
 * Saves the first uploaded file through AppHelper.SavePicture with 1500 and 900, then returns a
 * JSON object with success 1 and the saved picture's url.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using System.Security.Cryptography.X509Certificates;
namespace Kbase.admin
{
    public partial class save_img : System.Web.UI.Page
    {



        protected void Page_Load(object sender, EventArgs e)
        {

            // Throws when the request carries no file.
            HttpPostedFile file = Request.Files[0];

            string imgname= DNHelper.AppHelper.SavePicture(file, 1500, 900);
            
            string json = "{\"success\":1, \"message\":\"上传成功\", \"url\":\"" + imgname + "\"}";
            Response.ContentType = "";
            Response.Write(json);

        }


      
    }
}
