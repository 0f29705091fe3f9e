/*
 * Finishes sign-in from a temporary auth code. It signs a millisecond timestamp with HMAC-SHA256
 * under the login app secret, posts the code to the Login_DingTalk_UserInfo URL, and reads the
 * unionid from the reply. DdParam turns the unionid into a username and a profile; the profile is
 * upserted into users_users, and the stored row decides whether login goes ahead. A successful
 * login writes the userinfo cookie, a forms-authentication cookie and an encrypted ddusername
 * cookie, which lets autologin skip the code exchange on later visits. Any non-zero errcode
 * redirects to deny.aspx.
 */
using System;
using System.Linq;
using System.Text;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data;
using System.Web;
using System.Web.Script.Serialization;
using System.IO;
using System.Runtime.Serialization.Json;
using Dd;

namespace Book.dingtalk
{
    public partial class autologin2 : System.Web.UI.Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {
            //钉钉微应用中appkey=appid

            string appPath = System.Web.HttpContext.Current.Request.ApplicationPath;
            if (Helper.GetWebconfig("apppath") != "")
            {
                appPath = Helper.GetWebconfig("apppath");
            }
           

           
          
            string code = Request.QueryString["code"];
            string appkey = DdParam.Login_DingTalk_appID;
            
            long timestamp = GetTimeStamp();
            string appSecret = DdParam.Login_DingTalk_appSecret;
            // The only signed input is the timestamp string, e.g. "1700000000000". The same value
            // is placed in the URL next to the signature.
            string sign = hash_hmac(timestamp.ToString(), appSecret);

            string url = Dd.DdParam.Login_DingTalk_UserInfo;
           
            // The template holds {sign}, {timespan} and {appkey} placeholders. The Base64
            // signature is URL-encoded because +, / and = are not literal-safe in a query string.
            url = url.Replace("{sign}", Server.UrlEncode(sign));
            url = url.Replace("{timespan}", timestamp.ToString());
            url = url.Replace("{appkey}",appkey);

            // Builds the JSON body by concatenation, with the code inserted exactly as received.
            string send = "{\"tmp_auth_code\": \"" + code + "\"}";

            string result = DdHttpUtility.SendPostHttpRequestOld(url, "application/json", send);
            JavaScriptSerializer objSerializer = new JavaScriptSerializer();
            // Raises the serializer's length cap far above its default, so a large reply does not
            // throw during Deserialize.
            objSerializer.MaxJsonLength = 900000000;
            DdLoginResult resultObj = objSerializer.Deserialize(result, typeof(DdLoginResult)) as DdLoginResult;

            // An errcode of 0 means success; any other value goes to the deny redirect at the end.
            if (resultObj.errcode == 0)
            {
               
                string unionid = resultObj.user_info.unionid;

                // The unionid links the login reply to the local user. DdParam maps it to a
                // username, and that username's profile supplies the fields written below.
                string username = DdParam.Get_Username_By_UnionID(unionid);

                DdUserinfo userinfo = DdParam.Get_Userinfo_By_Name(username);

                string userid = userinfo.userid; 
                string name = userinfo.name; 
	            string email=userinfo.email; 
	            string mobile=userinfo.mobile; 
	            string department=""; 
	            // Only the first department id is used. A non-numeric value is replaced by "0", so
	            // the unquoted id in the next query is always a number.
	            string department_id=userinfo.department[0];
                try
                {
                    int.Parse(department_id);
                }
                catch {
                    department_id = "0";
                }

                try
                {
                    // A missing department gives null through ?., and a failing query leaves
                    // department empty. Either way the upsert still runs.
                    department = DBHelper.Instance.ExeScalar("select deptname from dd_dept where deptid=" + department_id)?.ToString();

                }
                catch {
                }

                string sql = "";

                // The same insert-or-update batch as the admin user sync, keyed by the Dd userid
                // as username. The default avatar is set only on insert.
                sql = " if(not exists (select  * from users_users where username='" + EscapeSql(userid) + "') )  begin insert into users_users (username,displayname,Department,tel,email,avtor,unionid) values ('" + EscapeSql(userid) + "','" + EscapeSql(name) + "','" + EscapeSql(department) + "','" + EscapeSql(mobile) + "','" + EscapeSql(email) + "','images/avtor.jpg','"+EscapeSql(unionid)+"') end ";
                sql += " else ";
                sql = sql + " begin update users_users set displayname='" + EscapeSql(name) + "',tel='" + EscapeSql(mobile) + "' , department='" + EscapeSql(department) + "', email='" + EscapeSql(email) + "', unionid='" + EscapeSql(unionid) + "' where username='" + EscapeSql(userid) + "'  end";
                DBHelper.Instance.ExeNonquery(sql);

                // Reads the row back after the upsert so that uid, isenable and avatar come from
                // the stored data. Rows[0] exists because the batch has just ensured the username.
                DataTable dt=DBHelper.Instance.ExeDataSet(" select * from users_users where username='" + EscapeSql(userid) + "'").Tables[0];

                DataRow dr = dt.Rows[0];
                // As in autologin, only an isenable value of "0" blocks the login.
                if (dr["isenable"].ToString() == "0")
                {
                    dt = null;
                    
                    Response.Write("账户被禁用");

                }
                else
                {
                    Session["SessionMyUsername"] = null;
                    Session["SessionMyID"] = null;
                    Session["MyRole"] = null;
                    name = dr["displayname"].ToString();
                   
                    department = dr["department"].ToString();
                    string roles = R.GetUserRolesString(dr["uid"].ToString());

                    HttpContext.Current.Response.Cookies["userinfo"]["userid"] = dr["uid"].ToString();
                    HttpContext.Current.Response.Cookies["userinfo"]["username"] = System.Web.HttpContext.Current.Server.UrlEncode(dr["username"].ToString());
                    HttpContext.Current.Response.Cookies["userinfo"]["avtor"] = System.Web.HttpContext.Current.Server.UrlEncode(dr["avtor"].ToString());
                    HttpContext.Current.Response.Cookies["userinfo"]["displayname"] = System.Web.HttpContext.Current.Server.UrlEncode(dr["displayname"].ToString());
                    HttpContext.Current.Response.Cookies["userinfo"]["deptname"] = System.Web.HttpContext.Current.Server.UrlEncode(dr["Department"].ToString());
                    HttpContext.Current.Response.Cookies["userinfo"]["roles"] = System.Web.HttpContext.Current.Server.UrlEncode(roles);
                    HttpContext.Current.Response.Cookies["userinfo"]["password"] = "";
                    HttpContext.Current.Response.Cookies["userinfo"].Expires = System.DateTime.Now.AddDays(30);
                    HttpContext.Current.Response.Cookies["userinfo"].Path = appPath;

                    // As in autologin, the ticket expires after 7 days, while the cookie holding
                    // it is kept 30.
                    System.Web.Security.FormsAuthenticationTicket ticket =
                        new System.Web.Security.FormsAuthenticationTicket(1,
                            dr["uid"].ToString(),
                            System.DateTime.Now,
                            System.DateTime.Now.AddDays(7),
                            true, roles);
                    string cookiestr = System.Web.Security.FormsAuthentication.Encrypt(ticket);
                    HttpCookie ck = new HttpCookie(System.Web.Security.FormsAuthentication.FormsCookieName, cookiestr);
                    ck.Path = appPath;
                    ck.Expires = System.DateTime.Now.AddDays(30);
                    HttpContext.Current.Response.Cookies.Add(ck);


                    // Stores the userid encrypted and then URL-encoded for 30 days; autologin
                    // undoes these two steps in reverse order on the next visit.
                    HttpCookie cs = new HttpCookie("ddusername");
                    cs.Value = Server.UrlEncode(Helper.SimpleEncryptStr(userid));
                    cs.Expires = System.DateTime.Now.AddDays(30);

                    cs.Path = appPath;
                    Response.Cookies.Add(cs);

                    Response.Redirect("../default.aspx");
                }
            }
            else
            {
                // Puts the numeric errcode into the deny page's query string.
                Response.Redirect("../deny.aspx?errcode=errcode_is_" + resultObj.errcode.ToString());
               
            }

        }

        /// <summary>
        /// Doubles single quotes. Null stays null, and string concatenation then turns it into an
        /// empty literal.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Computes HMAC-SHA256 of message keyed by secret, both encoded as ASCII so any non-ASCII
        /// character becomes '?'. The 32-byte hash returns as 44 Base64 characters, and a null
        /// secret becomes an empty key.
        /// </summary>
        private String hash_hmac(String message, String secret)
        {

            secret = secret == null ? "" : secret;
            ASCIIEncoding encoding = new ASCIIEncoding();
            byte[] key = encoding.GetBytes(secret);
            byte[] data = encoding.GetBytes(message);
            using (System.Security.Cryptography.HMACSHA256 hmac = new System.Security.Cryptography.HMACSHA256(key))
            {
                byte[] result = hmac.ComputeHash(data);
                return Convert.ToBase64String(result);
            }
        }

        public long GetTimeStamp()
        {
            // Milliseconds since the Unix epoch in UTC, e.g. 2.5 seconds after the epoch returns
            // 2500. Convert.ToInt64 rounds any fractional millisecond.
            return Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalMilliseconds);
        }

    }
}
