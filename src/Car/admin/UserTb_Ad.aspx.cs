/*
 * Copies every user returned by ADHelper.SearchAllAdUsers into users_users: a new username gets a
 * full row, while an existing one only has department, email, tel and office refreshed. Do runs on
 * load when the query string has from=exe, which also sets lbl_result, or from the tb_user button.
 * ImportUser writes the same insert-only rows from a DataTable, building each username from the
 * given domain and the loginname column.
 */
using System;
using System.Data.SqlClient;
using System.Data;

using System.Linq;

using System.Data.OleDb;
using System.Collections;


namespace Car.admin
{
    public partial class UserTb_Ad : System.Web.UI.Page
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


        /// <summary>
        /// Neither name nor syncedUsernames is read or written by this class's methods.
        /// </summary>
        public string name = "";
        ArrayList syncedUsernames = new ArrayList();

        public void Do()
        {
 
              
            var list = ADHelper.SearchAllAdUsers();



            SqlConnection con = new SqlConnection(Helper.GetCon());
            SqlCommand command = new SqlCommand();
            command.Connection = con;
                        // The 900-second limit applies to each ExecuteNonQuery on this command,
                        // not to the whole loop.
                        command.CommandTimeout = 900;
            con.Open();

            foreach (ADUserInfo item in list)
            {
                // On update, displayname, title, mobile, company, city, fax, adpath and area stay
                // as they were; only the four fields in the set list change.
                command.CommandText = @"

                if(not exists( select * from users_users where username=@username ))
                begin  
                   insert into users_users(adpath,username,city,office,tel,fax,email,title,department,company,displayname,mobile,area)
                   values(@adpath, @username,@city,@office,@tel,@fax,@email,@title,@department,@company,@displayname,@mobile,@domain) 
                end 
else
begin
 update users_users set department=@department, email=@email,tel=@tel, office=@office where username=@username 
end
  
               ";
                command.Parameters.AddWithValue("@username", item.Username);
                command.Parameters.AddWithValue("@city", item.City);
                command.Parameters.AddWithValue("@office", item.Office);
                command.Parameters.AddWithValue("@tel", item.Tel);
                command.Parameters.AddWithValue("@fax", item.Fax);
                command.Parameters.AddWithValue("@email", item.Email);
                command.Parameters.AddWithValue("@title", item.Title);
                command.Parameters.AddWithValue("@department", item.Department);
                command.Parameters.AddWithValue("@company", item.Company);
                command.Parameters.AddWithValue("@displayname", item.DisplayName);
                command.Parameters.AddWithValue("@mobile", item.Mobile);
                command.Parameters.AddWithValue("@adpath", item.ADPath);
                command.Parameters.AddWithValue("@domain", (item.Username).Split('\\')[0]);


                // No try surrounds the write, so one failing user ends Do and the users after it
                // are not written.
                command.ExecuteNonQuery();
                command.Parameters.Clear();
            }

            con.Close();
        }


        public void FixStaffcode()
        {
        }

        protected void ImportUser(DataTable adTable, string domain)
        {

            SqlConnection con = new SqlConnection(Helper.GetCon());
            SqlCommand command = new SqlCommand();
            command.Connection = con;
                                command.CommandTimeout = 900;
            con.Open();
            foreach (DataRow dr in adTable.Rows)
            {
                command.CommandText = @"

                if(not exists( select * from users_users where username=@username ))
                begin  
                   insert into users_users(adpath,username,city,office,tel,fax,email,title,department,company,displayname,mobile,area)
                   values(@adpath, @username,@city,@office,@tel,@fax,@email,@title,@department,@company,@displayname,@mobile,@domain) 
                end 
  
               ";
                command.Parameters.AddWithValue("@username", domain + "\\" + dr["loginname"].ToString());
                command.Parameters.AddWithValue("@city", dr["city"].ToString());
                command.Parameters.AddWithValue("@office", dr["office"].ToString());
                // The tel parameter takes the mobile column, and further down the mobile parameter
                // takes the tel column.
                command.Parameters.AddWithValue("@tel", dr["mobile"].ToString());
                command.Parameters.AddWithValue("@fax", dr["fax"].ToString());
                command.Parameters.AddWithValue("@email", dr["mail"].ToString());
                command.Parameters.AddWithValue("@title", dr["title"].ToString());
                command.Parameters.AddWithValue("@department", dr["dept"].ToString());
                command.Parameters.AddWithValue("@company", dr["company"].ToString());
                command.Parameters.AddWithValue("@displayname", dr["displayname"].ToString());
                command.Parameters.AddWithValue("@mobile", dr["tel"].ToString());
                command.Parameters.AddWithValue("@adpath", dr["adpath"].ToString());
                command.Parameters.AddWithValue("@domain", domain);


                command.ExecuteNonQuery();
                command.Parameters.Clear();
            }

            con.Close();
        }

    }
}
