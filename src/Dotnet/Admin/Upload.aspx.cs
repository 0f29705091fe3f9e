/*
 * Takes an image upload from a signed-in user and stores it with AppHelper.SavePicture. It puts
 * the stored path in the session for upload2.aspx to crop, and passes the self flag on so the crop
 * page knows where its result goes.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;


using System.Web.UI.WebControls;

using System.Drawing.Imaging;

namespace Dotnet.Admin
{
    public class Upload : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.FileUpload f;
        protected System.Web.UI.WebControls.Button Button1;

        protected void Page_Load(object sender, EventArgs e)
        {

            if (!Request.IsAuthenticated)
            {

                Response.Redirect("../login.aspx");
            }
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            if (f.HasFile)
            {
                string filename = AppHelper.SavePicture(f, 1000, 900);
             
                // upload2.aspx reads this key as the source image to crop, so it must be set
                // before the redirect.
                Session["orginFile"] = filename;
                
                if (Request.QueryString["self"] == "1")
                {

                    Response.Redirect("upload2.aspx?self=1");
                }
                else
                {
                    Response.Redirect("upload2.aspx");
                }


            }
        }

      
    }
}
