/*
 * Parses rootid from the query string and does nothing else; a missing or non-numeric value
 * throws.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

namespace Kbase.kadmin
{
    public partial class Kmgr : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

            int rootid = int.Parse(Request.QueryString["rootid"]);



        }
    }
}
