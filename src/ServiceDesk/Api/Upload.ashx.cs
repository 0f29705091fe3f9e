/*
 * Upload endpoint that checks the first posted file's lowercased extension with
 * Helper.IsAllowedExt, saves it via AppHelper.SaveFile and returns JSON with ext, name and path. A
 * rejected extension returns "{}", and any exception sets status 500.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using System.IO;
using DNHelper;

namespace ServiceDesk.Api
{
    public partial class Upload : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                string appPath = AppHelper.GetAppPath();
                // No file makes this throw, and the catch turns that into a 500.
                HttpPostedFile _file = Request.Files[0];
                string _fileExt = System.IO.Path.GetExtension(_file.FileName).ToLower().Trim();
                string _name = System.IO.Path.GetFileName(_file.FileName);
                if (!Helper.IsAllowedExt(_fileExt))
                {
                    Response.Write("{}");
                    return;

                }
                string  path =AppHelper.SaveFile(_file);
                Response.ContentType = "application/json";

                // Only the name is JavaScript-string encoded; ext and path are written as they
                // are.
                Response.Write("{\"ext\":\"" + _fileExt + "\",\"name\":\"" + HttpUtility.JavaScriptStringEncode(_name) + "\",\"path\":\"" + path + "\"} ");
                
            }
            
            
                catch (Exception)
            {
                Response.StatusCode = 500;
            }

        }

    }
}
