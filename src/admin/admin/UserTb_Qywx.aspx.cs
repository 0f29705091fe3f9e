/*
 * Copies departments and users returned by QywxParam into qywx_dept and qywx_users, then into
 * users_users and users_dept. Do runs ExeDept, ExeUser, WxUserIntoSys, an optional removal of
 * users_users rows whose usernames ExeUser did not record, and WxDeptIntoSys, in that order; each
 * later step reads the tables the earlier ones wrote. The sync runs on load when from=exe, which
 * also sets lbl_result, or from the tb_user button. The name field is the buffer GetDeptFullname
 * fills recursively, and syncedUsernames holds the userids fetched in this request.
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
    public partial class UserTb_Qywx : System.Web.UI.Page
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

        public void Do()
        {
            ExeDept();
            ExeUser();
            WxUserIntoSys();
            // 未取到企业微信成员时不删除
            if (Request.QueryString["del"] == "1" && syncedUsernames.Count > 0)
            {
                // Deletion needs del=1 and comes after users_users is refreshed and before
                // users_dept is rebuilt, so users_dept no longer lists departments held only by
                // removed users.
                DeleteDepartedUsers();

            }
            WxDeptIntoSys();
        }

        public void WxDeptIntoSys()
        {
            string sql = " truncate table users_dept insert into users_dept (catname) select distinct department from users_users";
            DBHelper.Instance.ExeDataSet(sql);
        }

        public void WxUserIntoSys()
        {
            // Departments are loaded once and searched in memory for every user row.
            DataSet dsd = DBHelper.Instance.ExeDataSet(" select deptid, deptname, parentid from qywx_dept ");
            // The inner join drops users whose deptid has no qywx_dept row, so they are neither
            // inserted nor updated in users_users.
            string sql = @" select  qywx_users.deptid, qywx_users.id, username,displayname,title,mobile,email,tel,deptname from qywx_users
inner join qywx_dept on qywx_users.deptid=qywx_dept.deptid  
 ";
            DataSet ds = DBHelper.Instance.ExeDataSet(sql);
            SqlConnection con = new SqlConnection(Helper.GetCon());
            SqlCommand command = new SqlCommand();
            command.Connection = con;
            con.Open();
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                string deptid = row["deptid"].ToString();
                // Cleared for each user because GetDeptFullname prepends to the field's current
                // value.
                name = "";

                // Example: deptid 3 Dev under 2 Tech under 1 Co, whose parent has no row, gives
                // Co-Tech-Dev-, trimmed below to Co-Tech-Dev.
                string deptname = GetDeptFullname(deptid, dsd);

                if (deptname.EndsWith("-"))
                {
                    deptname = deptname.Substring(0, deptname.Length - 1);
                }

                // The insert sets a default avatar; the update leaves avtor unchanged.
                sql = " if(not exists (select  * from users_users where username=@username) )  begin insert into users_users (username,displayname,title,Department,tel,email,avtor) values (@username,@displayname,@title,@department,@tel,@email,'images/avtor.jpg') end ";
                sql += " else ";

                sql += " begin update users_users set displayname=@displayname,tel=@tel,title=@title, department=@department, email=@email where username=@username  end";

                command.CommandText = sql;
                command.Parameters.AddWithValue("@username", row["username"].ToString());
                command.Parameters.AddWithValue("@displayname", row["displayname"].ToString().Replace("?", ""));
                command.Parameters.AddWithValue("@title", row["title"].ToString());
                command.Parameters.AddWithValue("@department", deptname);
                // tel is filled from the mobile column.
                command.Parameters.AddWithValue("@tel", row["mobile"].ToString());
                command.Parameters.AddWithValue("@email", row["email"].ToString());

                try
                {
                    command.ExecuteNonQuery();
                }
                catch { }
                // Clearing after each row lets the reused command declare the same parameter names
                // again on the next pass.
                command.Parameters.Clear();
            }

            con.Close();
        }


        /// <summary>
        /// 同步部门列表 到 系统表
        /// </summary>
        /// <param name="isapp"></param>
        public void ExeDept(bool isapp = true)
        {
            QywxDept[] depts = null;
            if (isapp)
            {
                depts = QywxParam.GetQywxDept(true);
            }
            else
            {
                depts = QywxParam.GetQywxDept(false);
            }
            // A null result returns before the truncate, so qywx_dept keeps its old rows; an empty
            // array empties the table.
            if (depts == null)
                return;

            DBHelper.Instance.ExeNonquery("truncate table qywx_dept");

            SqlConnection con = new SqlConnection(Helper.GetCon());
            SqlCommand command = new SqlCommand();
            command.Connection = con;
            con.Open();
            string sql = "";
            foreach (QywxDept item in depts)
            {

                sql = "insert into qywx_dept(deptid,deptname,parentid,orderid) values (" + item.id.ToString() + ",@deptname," + item.parentid.ToString() + "," + item.order.ToString() + "); ";
                command.CommandText = sql;
                command.Parameters.AddWithValue("@deptname", item.name ?? "");
                // No try surrounds this call, so one failing insert throws out of ExeDept and Do
                // stops before ExeUser.
                command.ExecuteNonQuery();
                command.Parameters.Clear();

            }
            con.Close();


        }


        /// <summary>
        /// 执行qywx 用户同步
        /// </summary>
        /// <param name="isapp"></param>
        public void ExeUser(bool isapp = true)
        {
            List<QywxUserdetail> list = null;// 获取所有 user
            if (isapp)
            {
                list = QywxParam.GetQywxUser(isapp);
            }
            else
            {
                list = QywxParam.GetQywxUser(false);
            }
            // A null list skips the truncate and leaves syncedUsernames empty, so Do then skips
            // deletion.
            if (list == null)
                return;
            DBHelper.Instance.ExeNonquery("truncate table qywx_users");
            string sql = "";

            SqlConnection con = new SqlConnection(Helper.GetCon());
            SqlCommand command = new SqlCommand();
            command.Connection = con;
            con.Open();
            foreach (QywxUserdetail item in list)
            {
                this.syncedUsernames.Add(item.userid);
                //如果有多个部门，则只取第一个；将info写入 qywx_user
                sql = " if(not exists (select  * from qywx_users where username=@username) )  begin insert into qywx_users (username,displayname,title,deptid,mobile,email,tel) values (@username,@displayname,@title,@deptid,@mobile,@email,@tel) end ;";
                // Because qywx_users was just truncated, the update branch only runs for a userid
                // repeated in the list, and it sets deptid from main_department where the insert
                // used the first department.
                sql += " else " +
                    " begin  update qywx_users set  displayname=@displayname, title=@title, deptid=@maindeptid, mobile=@mobile,email=@email, tel=@tel where username=@username  end ";

                command.Parameters.AddWithValue("@username", item.userid ?? "");
                command.Parameters.AddWithValue("@displayname", item.name ?? "");
                command.Parameters.AddWithValue("@title", item.position ?? "");
                // FirstOrDefault gives the element type's default for an empty list instead of
                // throwing; that deptid then drops out at WxUserIntoSys's inner join unless
                // qywx_dept has a matching row.
                command.Parameters.AddWithValue("@deptid", Convert.ToString(item.department.FirstOrDefault()) ?? "");
                command.Parameters.AddWithValue("@maindeptid", Convert.ToString(item.main_department) ?? "");
                command.Parameters.AddWithValue("@mobile", item.mobile ?? "");
                command.Parameters.AddWithValue("@email", item.email ?? "");
                command.Parameters.AddWithValue("@tel", item.telephone ?? "");

                try
                {
                    // A failing write is skipped and the loop continues, but the userid has
                    // already been recorded as synced.
                    command.CommandText = sql;
                    command.ExecuteNonQuery();
                }
                catch
                {

                }
                command.Parameters.Clear();
            }

            con.Close();
        }


        /// <summary>
        /// Returns only the direct name; for an unknown deptid it returns the field's current
        /// value.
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
        /// Follows parentid upward, prepending the name and a dash at each step, and stops at an id
        /// with no row; the field, not the inner call's return value, carries the result.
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
        /// Deletes each users_users username absent from syncedUsernames, using a case-sensitive
        /// set difference that also drops duplicates: stored a, b, c with synced a, c deletes b.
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
