/*
 * Backs up the connected SQL Server database to a timestamped .bak file in ../dbback when the
 * button is clicked.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DNHelper;

namespace Kbase.admin
{
    public partial class setting_dbback : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }

        protected void Button1_Click(object sender, EventArgs e)
        {

            if (!System.IO.Directory.Exists(Server.MapPath("../dbback")))
            {
                System.IO.Directory.CreateDirectory(Server.MapPath("../dbback"));

            }
            string file = "../dbback/" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".bak";

            // The connection is never opened; it only supplies the database name from the
            // connection string.
            System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(Helper.GetCon());
            // Bracket-quotes the name and doubles any ], so "a]b" becomes "[a]]b]".
            string dbname = "[" + conn.Database.Replace("]", "]]") + "]";
            // Single quotes in the mapped path are doubled for the string literal.
            string sql = " use "+ dbname+ "; backup database " + dbname + " to disk='"+Server.MapPath(file).Replace("'", "''")+"'";
            DNHelper.DBHelper.Instance.ExeNonquery(sql);

            Helper.Result(this, "操作成功");


        }



    }
}
