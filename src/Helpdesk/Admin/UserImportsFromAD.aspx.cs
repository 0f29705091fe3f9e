/*
 * Imports directory users into users_users. Each non-blank line of ~/app_data/ad.xml is split on
 * ';', and its second field is the search argument for ADHelper.SearchAdUsers. Every user returned
 * is upserted by username: a new row is inserted, or city, office, phone, fax, email, title,
 * department, company, display name and mobile are overwritten. One message is shown after all
 * lines are done.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.IO;
using System.Collections.Generic;

namespace helpdesk.Admin
{
    public partial class UserImportsFromAD : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
        protected void btn_imports_Click(object sender, EventArgs e)
        {
            // The file is read as plain text lines; it is not parsed as XML.
            string[] lines = File.ReadAllLines(Server.MapPath("~/app_data/ad.xml"));
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i];
                // Blank lines are skipped, and every other line must contain a ';' because arr[1]
                // is read.
                if (line != "")
                {
                    string[] arr = line.Split(';');
                    // A line whose second field is empty or whitespace is skipped. For example "a;
                    // " is skipped and "a;b" searches with "b".
                    if (arr[1].Trim().ToLower() != "")
                    {
                        List<ADUserInfo> users = ADHelper.SearchAdUsers("", arr[1].Trim());

                        // Each line gets its own connection and command, which are reused for
                        // every user found for that line.
                        SqlConnection con = new SqlConnection(Helper.GetCon());
                        SqlCommand cmd = new SqlCommand();
                        cmd.Connection = con;
                        // Each statement may run for up to 900 seconds.
                        cmd.CommandTimeout = 900;
                        con.Open();

                        foreach (ADUserInfo obj in users)
                        {
                            // The if-exists batch makes each user an upsert keyed on username, so
                            // running the import again updates rows instead of duplicating them.
                            cmd.CommandText = @"

                            if(not exists( select * from users_users where username=@username ))
                            begin  
                               INSERT INTO users_users(username,city,office,tel,fax,email,title,department,company,displayname,mobile)
                               values(@username,@city,@office,@tel,@fax,@email,@title,@department,@company,@displayname,@mobile) 
                            end

                            else
                            begin
                              update users_users set city=@city,office=@office,tel=@tel,fax=@fax,email=@email,title=@title,department=@department,company=@company,displayname=@displayname,mobile=@mobile where username=@username
                            end

                           ";
                            cmd.Parameters.AddWithValue("@username", obj.Username);
                            cmd.Parameters.AddWithValue("@city", obj.City);
                            cmd.Parameters.AddWithValue("@office", obj.Office);
                            cmd.Parameters.AddWithValue("@tel", obj.Tel);
                            cmd.Parameters.AddWithValue("@fax", obj.Fax);
                            cmd.Parameters.AddWithValue("@email", obj.Email);
                            cmd.Parameters.AddWithValue("@title", obj.Title);
                            cmd.Parameters.AddWithValue("@department", obj.Department);
                            cmd.Parameters.AddWithValue("@company", obj.Company);
                            cmd.Parameters.AddWithValue("@displayname", obj.DisplayName);
                            cmd.Parameters.AddWithValue("@mobile", obj.Mobile);



                            cmd.ExecuteNonQuery();
                            // The command is reused, so the parameters are cleared; otherwise the
                            // next user's AddWithValue calls would add to the previous set.
                            cmd.Parameters.Clear();

                        }
                        con.Close();
                    }



                }

            }


            Helper.Result(this, "操作成功，重新打开‘用户管理’链接可以看到效果");

        }
    }
}
