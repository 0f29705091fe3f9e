/*
 * Copies the users returned by Dd.DdParam.GetDdUser into dd_users, adding only usernames that are
 * not already there. TbUser runs from the button, or directly on load when the query string
 * carries from=exe. Each user's department name is looked up in dd_dept by the first department
 * id, so dd_dept needs its rows before this runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DNHelper;
using System.Data.SqlClient;

namespace Book.Admin
{
    public partial class DingTalk_Users_Tongbu : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Request.QueryString["from"] == "exe")
            {
                TbUser();
            }
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            lbl_result.Text = "";
            TbUser();
        }

        /// <summary>
        /// 同步用户
        /// </summary>
        public void TbUser()
        {
            List<Dd.DdUserdetail> users = Dd.DdParam.GetDdUser();
            string sql = "";
            SqlConnection con = new SqlConnection(Helper.GetCon());
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = con;
            con.Open();
            foreach (var user in users)
            {
                // A missing or empty dept_id_list falls back to id "0"; the empty catch covers
                // both a null list and an index error.
                string deptid = "0";
                try
                {
                    deptid = user.dept_id_list[0];
                }
                catch { }
            
                SqlParameter[] paras = new SqlParameter[] { 
                        new SqlParameter("@username" ,user.userid), 
                        new SqlParameter("@displayname" , user.name),
                        new SqlParameter("@deptid" ,deptid),
                        new SqlParameter("@email" ,user.email ?? "") ,
                        new SqlParameter("@tel" , user.mobile ?? "") ,
                        new SqlParameter("@mobile" , user.mobile ?? "") ,
                        new SqlParameter("@title" , user.title ?? "") ,
                        new SqlParameter("@unionid" , user.unionid ?? "")      
                };
                // Existing users are left as they are, so repeated runs add new users but never
                // update changed names or departments. @department stays null when no dd_dept row
                // matches @deptid.
                sql = @" 
declare @department nvarchar(100)
select @department=deptname from dd_dept where deptid=@deptid

if (not exists( select * from dd_users where username=@username))
begin
insert into dd_users (username,displayname,department,email,tel,unionid,deptid,mobile,title)
values (@username,@displayname,@department,@email,@tel,@unionid,@deptid,@mobile,@title)
end
 
";
                cmd.CommandText = sql;
                cmd.Parameters.AddRange(paras);
                cmd.ExecuteNonQuery();
                // One command object serves every user, so its parameters must be cleared after
                // each run; otherwise the next AddRange would add duplicate names.
                cmd.Parameters.Clear();
            }
            con.Close();
            lbl_result.Text = "同步成功";
        }



    }
}
