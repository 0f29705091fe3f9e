/*
 * Starts password recovery by email. The button strips spaces and % from the address and calls
 * SendCode, which looks up the user, builds a change-password link with a random code, stores uid
 * and code in users_getpwd, and mails the link. The link's scheme, host and port come from the
 * siteurl web.config value. SendCode returns false for an address without @, an unknown address or
 * a mail failure, and the page shows one message for all three.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.Configuration;
using System.Web.UI.Adapters;


using System.Data.SqlClient; 
using System.Security.Cryptography; 
namespace Book
{
    public partial class getpassword : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
        
        protected void btn_getpassword_Click(object sender, EventArgs e)
        {
            string email = myemail.Text;
            // Removes every space and % before the lookup, so the stored email must match the
            // cleaned text exactly.
            email = email.Replace(" ", "").Replace("%", "");

            if (SendCode(email))
            {
                Helper.Result(this, "系统已经把账户发送到您的邮件里，由于网络延时，可能需要几分钟");
            }
            else
            {
                Helper.Result(this, "该邮件对应的账户不存在或者系统发生错误");
            }
        }

        public static bool SendCode(string email)
        {
            // The only format check here is the presence of @.
            if (email.Contains("@") == false)
            {
                return false;
            }
            
            
            string sql = "select uid,username,displayname from users_users where email=@email ";
           
            SqlParameter[] p={new SqlParameter("@email",email)};
            // A parameterized lookup; the reader is closed on both branches before any further
            // query runs.
            SqlDataReader dr = DBHelper.Instance.ExeDataReader(sql,p);

            // 链接取 web.config 的站点地址，不取请求的 Host
            Uri site = new Uri(Helper.GetWebconfig("siteurl"));
            string httptemp = site.Scheme + "://";

            // Only the first matching row is used, so if several users share an email, the rest
            // are ignored.
            dr.Read();
            if (dr.HasRows)
            {

                string uid = dr["uid"].ToString();
                string displayname = dr["displayname"].ToString();
                string username = dr["username"].ToString();
                dr.Close();
                // The same six-character code goes into both the link and the users_getpwd row.
                string code = Helper.GetRand(6);

                string appPath = AppHelper.GetAppPath();
                string url = "" ;
                // Four link shapes: root or sub-application, each with or without a port. Only
                // port 80 is left out, e.g. siteurl with port 8080 and appPath /kb gives
                // host:8080/kb/chagepwd.aspx?uid=5&code=.... An https siteurl on its default port
                // therefore yields host:443.
                if (appPath == "/")
                {
                    if (site.Port == 80)
                    {
                        url = httptemp + site.Host + "/chagepwd.aspx?uid=" + uid + "&code=" + code;
                    }
                    else
                    {
                        url = httptemp + site.Host + ":" + site.Port.ToString() + "/chagepwd.aspx?uid=" + uid + "&code=" + code;
                    }                    
                }
                else
                {
                    // Adds the trailing slash so appPath joins directly onto chagepwd.aspx.
                    if (!appPath.EndsWith("/"))
                    {
                        appPath = appPath + "/";                        
                    }

                     if (site.Port == 80)
                    {
                        url = httptemp + site.Host +  appPath + "chagepwd.aspx?uid=" + uid + "&code=" + code;
                    }
                    else
                    {
                        url = httptemp + site.Host + ":" + site.Port.ToString() + appPath + "chagepwd.aspx?uid=" + uid + "&code=" + code;
                    }

                }

               
                string mailbody = "Dear " + displayname + ":<br> 您已经要求取回密码，24小时内有效，您的用户名是" + username + ", 请单击  <a target=_blank href=" + url + " >" + url + "</a> 更改密码，如果此邮件不是您所申请，可以忽略";

                 // Prunes old rows and then inserts the new uid and code in one batch.
                 // datediff(d,getdate(),createdate) is -2 for a row created two calendar days ago,
                 // which is removed, and -1 for yesterday's row, which stays.
                 DBHelper.Instance.ExeNonquery(" delete from users_getpwd where  datediff(d,getdate(),createdate)<-1 ;  insert into users_getpwd(uid,display) values(" + uid + "," + code + " )");

                // The row is stored before mailing, so a send failure returns false but leaves the
                // code in users_getpwd.
                try
                {
                    Helper.Sendmail(email, "取回密码", mailbody);
                    return true;
                }
                catch
                {
                    return false;
                }

             
            }
            else
            {                
                dr.Close();
                return false;
            }
        }
    }
}
