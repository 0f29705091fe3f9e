/*
 * Calls UsersHelper.Logout and always redirects to default.aspx. Any exception from the logout is
 * ignored, so the redirect still happens.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Security;

namespace Book
{
    public partial class Logout : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
           
            
            try
            {
                UsersHelper.Logout();
            }
            catch
            {

            }
            
            Response.Redirect("default.aspx");
        }
    }
}
