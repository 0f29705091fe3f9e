using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
namespace Book
{
    /// <summary>
    /// 登出
    /// </summary>
    public class Logout : System.Web.UI.Page
    {
        protected HtmlForm form1;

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
