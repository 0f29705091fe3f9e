/*
 * Gives administrators maintenance actions for the database and the temp folder. Clearing temp
 * deletes and recreates the folder. Clearing data truncates every user table except those listed
 * in app_data/keep_db.txt. Backup writes a timestamped .bak into ../dbback, and install runs
 * app_data/<database name>.sql batch by batch over one connection. Each action is its own click
 * handler, and they share no state.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DNHelper;
using System.IO;
using System.Text;
using System.Data.SqlClient;
namespace Helpdesk.Admin
{
    /// <summary>
    /// 数据库管理
    /// </summary>
    public partial class DB_Tool : AdmBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            
        }
        protected void btn_clear_ext_Click(object sender, EventArgs e)
        {
            // A recursive delete followed by a create leaves an empty temp folder whether or not
            // it existed before.
            string path = Server.MapPath(AppHelper.GetAppPath() + "temp");
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            Helper.Result(this, "操作成功");
        }
        /// <summary>
        /// 清除过期数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btn_del_ext_Click(object sender, EventArgs e)
        {

            string sql = GetTable();
            DBHelper.Instance.ExeNonquery(sql);
            Helper.Refresh();
        }

        /// <summary>
        /// Builds one string of truncate statements, one per user table (sysobjects type 'U'),
        /// skipping any table whose lower-cased name appears in keep_db.txt. The keep list is split
        /// on spaces, tabs and line breaks and compared exactly, so its entries must be lower case
        /// to match. Example: tables Orders and Users with the keep list "users" give " truncate
        /// table orders ; ". When every table is kept, the result is an empty string.
        /// </summary>
        public string GetTable()
        {
            string text_keeptable = File.ReadAllText(Server.MapPath("~/app_data/keep_db.txt"));
            string sql = "";
            SqlDataReader tdr = DBHelper.Instance.ExeDataReader(" select name from sysobjects where type='U' ");
            string tableName = "";
            while (tdr.Read())
            {
                tableName = tdr["name"].ToString().ToLower();
                if (Array.IndexOf(text_keeptable.Split(new char[] { '\r', '\n', ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries), tableName) >= 0)
                {
                    continue;
                }
                sql = sql + " truncate table " + tableName + " ; ";
            }
            tdr.Close();
            return sql;
        }

        protected void btn_back_ext_Click(object sender, EventArgs e)
        {
            //备份到指定目录
            if (!Directory.Exists(Server.MapPath("../dbback")))
            {
                Directory.CreateDirectory(Server.MapPath("../dbback"));
            }
            // The yyyyMMddHHmmss stamp names each backup to the second, so file names sort in time
            // order.
            string backName = "../dbback/" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".bak";

            // The connection is built only to read the Database name from the connection string;
            // it is never opened here.
            SqlConnection con = new SqlConnection(Helper.GetCon());
            string dbname = con.Database;
            string sql = " use " + dbname + "; backup database " + dbname + " to disk='" + Server.MapPath(backName) + "'";
            DBHelper.Instance.ExeNonquery(sql);
            Helper.Result(this, "操作成功,请保存数据库,请到服务器dbback文件夹下查看bak文件");

        }

        protected void btn_install_ext_Click(object sender, EventArgs e)
        {
            SqlConnection con = new SqlConnection(Helper.GetCon());
            string sqlName = con.Database + ".sql";
            try
            {
                using (StreamReader reader = new StreamReader(Server.MapPath("~/app_data/" + sqlName)))
                {
                    con.Open();
                    // Each pass of the outer loop gathers lines up to a line reading GO (any case,
                    // surrounding spaces ignored) and runs them as one command. The GO line itself
                    // is never sent, because it is a batch separator and not a T-SQL statement.
                    while (!reader.EndOfStream)
                    {
                        StringBuilder sb = new StringBuilder();
                        SqlCommand cmd = con.CreateCommand();

                        while (!reader.EndOfStream)
                        {
                            var line = reader.ReadLine();
                            if (line != null && line.ToUpper().Trim().Equals("GO"))
                            {
                                break;
                            }
                            sb.AppendLine(line);
                        }
                        cmd.CommandText = sb.ToString();
                        // CommandTimeout is in seconds, so each batch may run for up to 3000 s,
                        // which is 50 minutes.
                        cmd.CommandTimeout = 3000;
                        cmd.ExecuteNonQuery();
                    }
                }
                Helper.Result(this, "操作成功");
            }
            catch (Exception ex)
            {
                Response.Write(String.Format("An error occured: {0}", ex.ToString()));
            }
            finally
            {
                if (con != null)
                {
                    try
                    {
                        con.Close();
                        con.Dispose();
                    }
                    catch (Exception ex)
                    {
                        Response.Write(String.Format("Could not close the connection.  Error was {0}", ex.ToString()));
                    }
                }
            }
        }

        protected void btn_alwayto_Click(object sender, EventArgs e)
        {
            
        }

        protected void btn_clear2_Click(object sender, EventArgs e)
        {
        }
    }
}
