/*
 * Replaces qywx_users with the users returned by QywxParam.GetQywxUser, run from the button or on
 * load with from=exe. ExeUser truncates only after a non-null list arrives. It then inserts each
 * user through one reused parameterized command on a single open connection.
 */
using DNHelper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data; using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Web.Security;

namespace Admin
{
    public partial class Wx_Users_TongBu : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Request.QueryString["from"] == "exe")
            {
                ExeUser();
            }
        }

       
        public void ExeUser(bool isapp=true)
        {
            
            List < QywxUserdetail > users = null;
            if (isapp)
                users = QywxParam.GetQywxUser(isapp);
            else
                users = QywxParam.GetQywxUser(false);
            if (users == null)
                return;

            DBHelper.Instance.ExeNonquery("truncate table qywx_users");
            
            string sql = "";
            SqlConnection con = new SqlConnection(Helper.GetCon());
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = con;
            con.Open();

            foreach (var item in users)
            {
                // Because the table was just truncated, the not-exists check only drops later
                // entries with a userid already inserted in this run; the first entry wins.
                sql = @" if(not exists (select  * from qywx_users where username=@username) ) " 
                +" begin insert into qywx_users (username,displayname,title,deptid,mobile,email,tel) values ( " 
                +" @username,@displayname,@title,@deptid,@mobile,@email,@tel) "
                +" end ;";
                // Null text fields are sent as empty strings. Only the first department id is
                // kept, turned into text by the "" concatenation.
                SqlParameter[] paras = new SqlParameter[] {
                        new SqlParameter("@username", item.userid ?? ""),
                        new SqlParameter("@displayname", item.name ?? ""),
                        new SqlParameter("@title", item.position ?? ""),
                        new SqlParameter("@deptid", "" + item.department.FirstOrDefault()),
                        new SqlParameter("@mobile", item.mobile ?? ""),
                        new SqlParameter("@email", item.email ?? ""),
                        new SqlParameter("@tel", item.telephone ?? "")
                };
                cmd.CommandText = sql; 
                cmd.Parameters.AddRange(paras);
                 
                    // A failing insert is ignored so the remaining users still go in, but the
                    // skipped user leaves no trace.
                    try{
                        cmd.ExecuteNonQuery();
                    }
                    catch
                    { }
                // Clearing after each row keeps the reused command from collecting duplicate
                // parameter names.
                cmd.Parameters.Clear();
            }
            con.Close();
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            ExeUser();
            Helper.Result(this, " 操作成功");
        }
    }
}
