/*
 * Copies departments and users returned by Dd.DdParam into dd_dept and dd_users, then into
 * users_users and users_dept. Do empties dd_dept, lets ExeDept walk the department tree from id 1,
 * and lets ExeUser upsert dd_users while recording each userid in syncedUsernames. DdUserIntoSys
 * then writes users_users with a dash-joined department path, unsynced users_users rows are
 * removed when del=1, and users_dept is rebuilt last. The fields name, syncedUsernames and depts
 * carry state between these calls within one request.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Collections.Generic;

using System.Linq;
using System.Collections;

using System.Data.OleDb;


namespace admin.admin
{
    public partial class UserTb_Dd : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Request.QueryString["from"] == "exe")
            {
                Do();
                lbl_result.Text = "操作成功";
            }
        }
        protected void tb_user_Click(object sender, EventArgs e)
        {
            Do();
        }


        public string name = "";
        ArrayList syncedUsernames = new ArrayList();

        Dd.DdDept[] depts = null;
        public void Do()
        {
            // The truncate sits here because ExeDept calls itself, and a truncate inside it would
            // wipe rows written by the calls above it; dd_users is never emptied, so users missing
            // from a later fetch stay there.
            DBHelper.Instance.ExeNonquery("truncate table dd_dept ");
            ExeDept(1);
            ExeUser();
            DdUserIntoSys();
            // Deletion runs after users_users is refreshed and before users_dept is rebuilt; if
            // ExeUser recorded no userids, every users_users row counts as departed.
            if (Request.QueryString["del"] == "1")
            {
                DeleteDepartedUsers();

            }
            DdDeptIntoSys();
        }

        public void DdDeptIntoSys()
        {
            string sql = " truncate table users_dept insert into users_dept (catname) select distinct department from users_users";
            DBHelper.Instance.ExeDataSet(sql);
        }

        public void DdUserIntoSys()
        {
            DataSet dsd = DBHelper.Instance.ExeDataSet(" select deptid, deptname, parentid from dd_dept ");
            // The inner join drops users whose deptid has no dd_dept row, including the 0 that
            // ExeUser stores for a user without departments, unless dd_dept holds id 0.
            string sql = @" select dd_users.deptid, dd_users.id,username,displayname,title,mobile,email,tel,deptname from dd_users
inner join dd_dept on  dd_users.deptid=dd_dept.deptid  ";
            DataSet ds = DBHelper.Instance.ExeDataSet(sql);
            SqlConnection con = new SqlConnection(Helper.GetCon());
            SqlCommand command = new SqlCommand();
            command.Connection = con;
            con.Open();
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                string deptid = row["deptid"].ToString();
                name = "";

                // Example: deptid 5 Dev under 2 Tech under 1 Co, whose parent has no row, gives
                // Co-Tech-Dev-, trimmed below to Co-Tech-Dev.
                string deptname = GetDeptFullname(deptid, dsd);

                if (deptname.EndsWith("-"))
                {
                    deptname = deptname.Substring(0, deptname.Length - 1);
                }

                // The insert sets a default avatar, the update leaves avtor alone, and tel is
                // taken from the mobile column.
                sql = " if(not exists (select  * from users_users where username=@username) )  begin insert into users_users (username,displayname,title,Department,tel,email,avtor) values (@username,@displayname,@title,@department,@tel,@email,'images/avtor.jpg') end ";
                sql += " else ";

                sql += " begin update users_users set displayname=@displayname,tel=@tel,title=@title, department=@department, email=@email where username=@username  end";

                command.CommandText = sql;
                command.Parameters.AddWithValue("@username", row["username"].ToString());
                command.Parameters.AddWithValue("@displayname", row["displayname"].ToString().Replace("?", ""));
                command.Parameters.AddWithValue("@title", row["title"].ToString());
                command.Parameters.AddWithValue("@department", deptname);
                command.Parameters.AddWithValue("@tel", row["mobile"].ToString());
                command.Parameters.AddWithValue("@email", row["email"].ToString());

                try
                {
                    command.ExecuteNonQuery();
                }
                catch { }
                command.Parameters.Clear();
            }

            con.Close();
        }


        /// <summary>
        /// 同步部门列表 到 系统表
        /// </summary>
        /// <param name="i"></param>
        public void ExeDept(int i)
        {
            // Every nested call replaces the depts field, which does not disturb the loop below
            // because foreach reads the array once; a null result ends that branch of the walk.
            depts = Dd.DdParam.GetDdDept(i);
            if (depts == null)
                return;


            SqlConnection con = new SqlConnection(Helper.GetCon());
            SqlCommand command = new SqlCommand();
            command.Connection = con;
            con.Open();
            string sql = "";
            foreach (Dd.DdDept d in depts)
            {

                // Rows are written parent first and depth first, with orderid always 0; the ids go
                // into the statement text and the name goes through a parameter.
                sql = "insert into dd_dept(deptid,deptname,parentid,orderid) values (" + d.dept_id.ToString() + ",@deptname," + d.parent_id.ToString() + ",0); ";
                command.CommandText = sql;
                command.Parameters.AddWithValue("@deptname", d.name ?? "");
                command.ExecuteNonQuery();
                command.Parameters.Clear();

                ExeDept(d.dept_id);

            }
            con.Close();


        }


        /// <summary>
        /// 执行dd 用户同步
        /// </summary>
        public void ExeUser()
        {
            // 获取所有 user
            List<Dd.DdUserdetail> list = Dd.DdParam.GetDdUser();

            string sql = "";

            SqlConnection con = new SqlConnection(Helper.GetCon());
            SqlCommand command = new SqlCommand();
            command.Connection = con;
            con.Open();
            foreach (Dd.DdUserdetail item in list)
            {
                // The userid is recorded before the write, so every user in the list counts as
                // present for DeleteDepartedUsers.
                this.syncedUsernames.Add(item.userid);
                //如果有多个部门，则只取第一个；将info写入 dd_users
                string deptId = "0";
                // An empty or null dept_id_list makes the index throw, and deptId stays 0.
                try
                {
                    deptId = item.dept_id_list[0];
                }
                catch
                {

                }
                SqlParameter[] param = {
                                            new SqlParameter("@username", item.userid)
                                       ,new SqlParameter("@displayname",item.name)
                                       ,new SqlParameter("@deptid",deptId)
                                       ,new SqlParameter("@email",item.email??"")
                                       ,new SqlParameter("@tel",item.mobile??"")
                                       ,new SqlParameter("@mobile",item.mobile??"")
                                       ,new SqlParameter("@title",item.title??"")
                                       ,new SqlParameter("@unionid",item.unionid??"")
                                       };
                // The department name is looked up in dd_dept, which ExeDept filled first; with no
                // match, @department stays null. The update branch refreshes users already
                // present.
                sql = @" 
declare @department nvarchar(100)
select @department=deptname from dd_dept where deptid=@deptid

if (not exists( select * from dd_users where username=@username))
begin
insert into dd_users (username,displayname,department,email,tel,unionid,deptid,mobile,title)
values (@username,@displayname,@department,@email,@tel,@unionid,@deptid,@mobile,@title)
end
else
begin
update dd_users set displayname=@displayname,department=@department,email=@email,tel=@tel,unionid=@unionid,deptid=@deptid,mobile=@mobile,title=@title where username=@username
end
 
";

                command.CommandText = sql;
                command.Parameters.AddRange(param);
                // No try surrounds this call, so one failing user ends ExeUser and the rest of Do.
                command.ExecuteNonQuery();
                command.Parameters.Clear();
            }

            con.Close();
        }


        /// <summary>
        /// Returns only the direct department name; for an unknown deptid it returns the field's
        /// current value unchanged.
        /// </summary>
        public string GetDeptname(string deptid, DataSet dsDept)
        {
            DataView dv = new DataView(dsDept.Tables[0]);
            dv.RowFilter = "deptid=" + deptid;
            if (dv.Count > 0)
            {

                name = dv[0]["deptname"].ToString();
            }

            return name;
        }



        /// <summary>
        /// Prepends each name and a dash into the name field while following parentid upward, and
        /// stops at an id with no row; the caller must clear name first.
        /// </summary>
        public string GetDeptFullname(string deptid, DataSet dsDept)
        {
            DataView dv = new DataView(dsDept.Tables[0]);
            dv.RowFilter = "deptid=" + deptid;
            if (dv.Count > 0)
            {

                name = dv[0]["deptname"].ToString() + "-" + name;
                deptid = dv[0]["parentid"].ToString();
                GetDeptFullname(deptid, dsDept);
            }

            return name;
        }



        /// <summary>
        /// Deletes every users_users username not found in syncedUsernames, using a case-sensitive
        /// set difference that also removes duplicates: stored a, b, c with synced a, c deletes b.
        /// </summary>
        public void DeleteDepartedUsers()
        {

            DataSet dst = DBHelper.Instance.ExeDataSet(" select username from users_users ");



            ArrayList list = new ArrayList();

            foreach (DataRow dr in dst.Tables[0].Rows)
            {
                list.Add(dr["username"].ToString());
            }

            string[] usernames = (string[])list.ToArray(typeof(string));

            string[] synced = (string[])this.syncedUsernames.ToArray(typeof(string));
            var departed = usernames.Except(synced);

            SqlConnection con = new SqlConnection(Helper.GetCon());
            SqlCommand command = new SqlCommand();
            command.Connection = con;
            con.Open();
            foreach (var username in departed)
            {
                command.CommandText = " delete from users_users where username=@username ";
                command.Parameters.AddWithValue("@username", username);
                command.ExecuteNonQuery();
                command.Parameters.Clear();
            }
            con.Close();


        }
    }


}
