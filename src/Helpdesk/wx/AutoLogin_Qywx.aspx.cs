/*
 * Signs a user in either from a protected username cookie or from an authorization code, then
 * issues a userinfo cookie and a forms authentication cookie. With a valid cookie it reads the
 * user's row, writes both cookies and redirects, and the redirect ends the response. Without a
 * cookie and without a code it redirects to GetCode_qywx.aspx. With a code it resolves the user id
 * through QywxParam and stores it in the protected cookie. It then refreshes the users_users row
 * from QywxParam.GetSingleQywxUser, reloads the row and writes the same cookies.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Services;
using System.Data; using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Web.Security;
using System.Text;
using DNHelper;


namespace helpdesk.wx
{
    public partial class AutoLogin_Qywx : System.Web.UI.Page
    {

        /// <summary>
        /// The purpose string ties the data to "qywxusername", so only Unprotect with that same
        /// purpose can read it back. UrlTokenEncode makes the bytes URL-safe, and a null username
        /// is protected as "".
        /// </summary>
        private static string ProtectUsername(string username)
        {
            byte[] data = MachineKey.Protect(Encoding.UTF8.GetBytes(username ?? ""), "qywxusername");
            return HttpServerUtility.UrlTokenEncode(data);
        }

        private static string UnprotectUsername(string value)
        {
            // Bad encoding, tampering or a different purpose all end as null, which the caller
            // treats the same as having no cookie.
            try
            {
                byte[] data = HttpServerUtility.UrlTokenDecode(value);
                if (data == null)
                    return null;
                byte[] plain = MachineKey.Unprotect(data, "qywxusername");
                return plain == null ? null : Encoding.UTF8.GetString(plain);
            }
            catch
            {
                return null;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            //处理根目录
            //测试的时候用
            string approtpath = System.Web.HttpContext.Current.Request.ApplicationPath;
            // A non-empty apppath setting replaces the application path used as the Path of every
            // cookie written below.
            if (Helper.GetWebconfig("apppath") != "")
            {
                approtpath = Helper.GetWebconfig("apppath");
            }


            string username = "";
            string cookieUsername = null;
            if (Request.Cookies["qywxusername"] != null && !string.IsNullOrEmpty(Request.Cookies["qywxusername"].Value))
            {
                // The value was URL-encoded when written, so it is decoded before unprotecting.
                cookieUsername = UnprotectUsername(Server.UrlDecode(Request.Cookies["qywxusername"].Value));
            }
            if (!string.IsNullOrEmpty(cookieUsername))
            {
                // 如果关闭了浏览器，再次打开
                username = cookieUsername;
                // Single quotes are doubled so the username stays inside the SQL string literal.
                DataTable dt = DBHelper.Instance.ExeDataSet(" select * from users_users where username='" + (username ?? "").Replace("'", "''") + "'").Tables[0];
                if (dt.Rows.Count <= 0)
                {
                    //如果用户被导入到选中状态，导致错误,修复账户
                    HttpCookie cookie = new HttpCookie("qywxusername");
                    cookie.Value = Server.UrlEncode(ProtectUsername(username));
                    // Setting the expiry 7 days in the past makes the browser drop the cookie, so
                    // the next visit takes the code route.
                    cookie.Expires = System.DateTime.Now.AddDays(-7);
                    cookie.Path = approtpath;
                    Response.Cookies.Add(cookie);
                    Response.Write("账户错误，请重新登录来修复账户");
                    return;
                }
                DataRow dr = dt.Rows[0];
                // A disabled account stops here, before any authentication cookie is written.
                if (dr["isenable"].ToString() == "0")
                {
                    dt = null;
                    Response.Write("账户被禁用");
                    return;
                }
                // Clears the session identity so it is rebuilt from the database for this user.
                Session["SessionMyUsername"] = null;
                Session["SessionMyID"] = null;
                Session["MyRole"] = null;//

                string displayname = dr["displayname"].ToString();
                string cdeptname = dr["department"].ToString();
                string role = R.GetUserRolesString(dr["uid"].ToString());
                // Each userinfo subkey except userid and password is URL-encoded; password is
                // always written empty.
                HttpContext.Current.Response.Cookies["userinfo"]["userid"] = dr["uid"].ToString();
                HttpContext.Current.Response.Cookies["userinfo"]["username"] = HttpContext.Current.Server.UrlEncode(dr["username"].ToString());
                HttpContext.Current.Response.Cookies["userinfo"]["avtor"] = HttpContext.Current.Server.UrlEncode(dr["avtor"].ToString());
                HttpContext.Current.Response.Cookies["userinfo"]["displayname"] = HttpContext.Current.Server.UrlEncode(dr["displayname"].ToString());
                HttpContext.Current.Response.Cookies["userinfo"]["deptname"] = HttpContext.Current.Server.UrlEncode(dr["Department"].ToString());
                HttpContext.Current.Response.Cookies["userinfo"]["roles"] = HttpContext.Current.Server.UrlEncode(role);
                HttpContext.Current.Response.Cookies["userinfo"]["password"] = "";
                HttpContext.Current.Response.Cookies["userinfo"].Expires = DateTime.Now.AddDays(30);
                HttpContext.Current.Response.Cookies["userinfo"].Path = approtpath;

                //cookie
                FormsAuthenticationTicket ticket = new FormsAuthenticationTicket(1, dr["uid"].ToString(), DateTime.Now, DateTime.Now.AddDays(7), true, role);
                // The user's role string travels in the ticket's UserData.
                string enTicket = FormsAuthentication.Encrypt(ticket);
                HttpCookie cookieAuth = new HttpCookie(FormsAuthentication.FormsCookieName, enTicket);
                cookieAuth.Path = approtpath;
                cookieAuth.Expires = DateTime.Now.AddDays(30);
                HttpContext.Current.Response.Cookies.Add(cookieAuth);

                // Response.Redirect ends the response, so the update section below runs only for
                // the code route.
                Response.Redirect("../default.aspx");

            }
            else
            {
                //如果关闭浏览器
                string code = Request.QueryString["code"];
                if (string.IsNullOrEmpty(code))
                {
                    // The ispc query value is passed through unchanged.
                    Response.Redirect("GetCode_qywx.aspx?ispc=" + Request.QueryString["ispc"]);
                    return;
                }


                qywxBasicInfo model = QywxParam.GetUserInfo(code);
                // The returned UserId becomes the username matched against users_users from here
                // on.
                username = model.UserId;

                HttpCookie cookie = new HttpCookie("qywxusername");
                cookie.Value = Server.UrlEncode(ProtectUsername(username));
                // The cookie lasts 30 days, so later visits within that time skip the code
                // exchange.
                cookie.Expires = System.DateTime.Now.AddDays(30);
                cookie.Path = approtpath;
                Response.Cookies.Add(cookie);
            }

            #region 更新
            QywxUserdetail user = QywxParam.GetSingleQywxUser(username);
            string deptname = "";
            try
            {
                // Uses the user's first department id; any failure, such as an empty department
                // list, leaves deptname as "" through the empty catch.
                deptname = DBHelper.Instance.ExeScalar("select deptname from qywx_dept where  deptid=" + user.department[0])?.ToString()??"";
            }
            catch { }
            SqlParameter[] paras = new SqlParameter[] { 
                    new SqlParameter("@username" ,username), 
                    new SqlParameter("@tel" , user.mobile) ,
                    new SqlParameter("@title" , user.position) ,
                    new SqlParameter("@displayname" , user.name) ,
                    new SqlParameter("@email" , user.email) ,
                    new SqlParameter("@dept" , deptname) 
            };
            // A new user is inserted with a default avatar; an existing one has only profile
            // fields updated, so isenable and uid keep their stored values.
            string sql = @" if(not exists (select  * from users_users where username=@username) ) 
  begin insert into users_users (username,displayname,Department,tel,email,avtor) 
   values (@username,@displayname,@dept,@tel ,@email,'images/avtor.jpg') 
end 
else
begin
  update users_users set displayname=@displayname, Department=@dept, tel=@tel, email=@email where username=@username 
end ";
            DBHelper.Instance.ExeNonquery(sql, paras);
            #endregion
            //取得的Session为null,方式为查询数据库，在存进session
            DataTable bdt = DBHelper.Instance.ExeDataSet(" select * from users_users where username='" + (username ?? "").Replace("'", "''") + "'").Tables[0];
            // The row is known to exist here because the upsert above either found or inserted it.
            DataRow bdr = bdt.Rows[0];
            if (bdr["isenable"].ToString() == "0")
            {
                bdt = null;
                Response.Write("账户被禁用");
                return;
            }
            Session["SessionMyUsername"] = null;
            Session["SessionMyID"] = null;
            Session["MyRole"] = null;//

            string bdisplayname = bdr["displayname"].ToString();
            string bdeptname = bdr["department"].ToString();
            string brole = R.GetUserRolesString(bdr["uid"].ToString());
            HttpContext.Current.Response.Cookies["userinfo"]["userid"] = bdr["uid"].ToString();
            HttpContext.Current.Response.Cookies["userinfo"]["username"] = HttpContext.Current.Server.UrlEncode(bdr["username"].ToString());
            HttpContext.Current.Response.Cookies["userinfo"]["avtor"] = HttpContext.Current.Server.UrlEncode(bdr["avtor"].ToString());
            HttpContext.Current.Response.Cookies["userinfo"]["displayname"] = HttpContext.Current.Server.UrlEncode(bdr["displayname"].ToString());
            HttpContext.Current.Response.Cookies["userinfo"]["deptname"] = HttpContext.Current.Server.UrlEncode(bdr["Department"].ToString());
            HttpContext.Current.Response.Cookies["userinfo"]["roles"] = HttpContext.Current.Server.UrlEncode(brole);
            HttpContext.Current.Response.Cookies["userinfo"]["password"] = "";
            //仅保留7天
            HttpContext.Current.Response.Cookies["userinfo"].Expires = DateTime.Now.AddDays(7);
            // The same path as every other cookie, so later requests under the application send it
            // back.
            HttpContext.Current.Response.Cookies["userinfo"].Path = approtpath;

            //cookie
            FormsAuthenticationTicket authTicket = new FormsAuthenticationTicket(1, bdr["uid"].ToString(), DateTime.Now, DateTime.Now.AddDays(7), true, brole);

            //加密ticket
            string aenTicket = FormsAuthentication.Encrypt(authTicket);
            // The ticket itself expires after 7 days even though this cookie is kept for 30.
            HttpCookie authCookie = new HttpCookie(FormsAuthentication.FormsCookieName, aenTicket);
            authCookie.Path = approtpath;
            authCookie.Expires = System.DateTime.Now.AddDays(30);
            //写入cookie
            HttpContext.Current.Response.Cookies.Add(authCookie);


            // Ends the response the same way as the cookie route.
            Response.Redirect("../default.aspx");

        }
    }
}
