/*
 * Copies every row of dd_users into users_users when the sync link is clicked, inserting usernames
 * that are new and updating those that already exist. One open connection and one SqlCommand are
 * reused for all rows, and the command text is replaced on each pass.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;

namespace Book.Admin
{
    public partial class DingTalk_Users : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
         

         
        }
        protected void btn_tongbu_Click(object sender, EventArgs e)
        {
            ///绑定用户
            string sql = " select * from dd_users "  ;

            // Reads the whole dd_users table in one query; each row must supply the username,
            // displayname, Department, tel, email and unionid columns used below.
            DataSet ds = DBHelper.Instance.ExeDataSet(sql);

            SqlConnection conn = new SqlConnection(Helper.GetCon());
            SqlCommand comm = new SqlCommand();
            comm.Connection = conn;
            conn.Open();

            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                // Each row becomes one if-not-exists batch. A new username is inserted with the
                // default avatar path, and an existing one gets its contact fields updated. The
                // avatar is never changed by the update branch.
                sql = " if(not exists (select  * from users_users where username='" + EscapeSql(dr["username"]) + "') )  begin insert into users_users (username,displayname,Department,tel,email,avtor,unionid) values ('" + EscapeSql(dr["username"]) + "','" + EscapeSql(dr["displayname"]) + "','" + EscapeSql(dr["Department"]) + "','" + EscapeSql(dr["tel"]) + "','" + EscapeSql(dr["email"]) + "','images/avtor.jpg','" + EscapeSql(dr["unionid"]) + "') end ";
                sql += " else ";
                sql = sql + " begin update users_users set displayname='" + EscapeSql(dr["displayname"]) + "',tel='" + EscapeSql(dr["tel"]) + "' , department='" + EscapeSql(dr["department"]) + "', email='" + EscapeSql(dr["email"]) + "', unionid='" + EscapeSql(dr["unionid"]) + "' where username='" + EscapeSql(dr["username"]) + "'  end";
                
                comm.CommandText = sql;

                try
                {
                    // A failing row is dropped by the empty catch, so the remaining rows still
                    // run.
                    comm.ExecuteNonQuery();
                }
                catch { }
                
            }
            conn.Close();
            Helper.Result(this, "操作成功");
        }

        /// <summary>
        /// Doubles single quotes so values stay inside the quoted SQL literals, e.g. O'Neil becomes
        /// O''Neil. Convert.ToString turns null or DBNull into an empty string.
        /// </summary>
        private static string EscapeSql(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }
    }
}
