/*
 * Writes the contents of the non-deleted kb_news row with the given id as the raw response.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using System.Data.SqlClient;
using DNHelper;
using System.Web.Security;
using Newtonsoft.Json;

namespace Kbase.admin.Ajax
{
    public partial class GetSheet : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Int32.Parse throws on a missing or non-numeric id, so only an integer reaches the
            // query.
            int id = Int32.Parse(Request["id"]);
            string jsonStr = Convert.ToString(DBHelper.Instance.ExeScalar("select contents from kb_news where isdeleted=0 and id=" + id));
            Response.Write(jsonStr);
        }
    }
}
