/*
 * Keeps the id query-string value in a public field for the markup; it is null when absent.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Kbase.admin
{
    public partial class Kb_Mgr : System.Web.UI.Page
    {
        public string id="";
        protected void Page_Load(object sender, EventArgs e)
        {
             id = Request.QueryString["id"];
        }
    }
}
