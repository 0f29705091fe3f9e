/*
 * Entry point for DingTalk sign-in. When a ddusername cookie is present, it decrypts the username
 * and loads that user from users_users. For an enabled account it then issues the userinfo cookie
 * and a forms-authentication cookie and redirects to ../default.aspx. Without the cookie, it
 * forwards to GetCode_dd.aspx to obtain a code, or to AutoLogin2.aspx when a code is already in
 * the query string. A cookie naming an unknown user is expired, so the next visit takes the code
 * path.
 */
using System;
using System.Linq;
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

namespace Book.dingtalk
{
    public partial class autologin : System.Web.UI.Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {
            // The cookie path defaults to the application path, but a non-empty apppath web.config
            // value overrides it. Every cookie written below uses this path.
            string appPath = System.Web.HttpContext.Current.Request.ApplicationPath;
            if (Helper.GetWebconfig("apppath") != "")
            {
                appPath = Helper.GetWebconfig("apppath");
            }

            string username = "";
            //判断登录Cookies
            if ((Request.Cookies["ddusername"] != null) && (!String.IsNullOrEmpty(Request.Cookies["ddusername"].Value)) )
            {
                // URL-decodes first, then calls Helper.SimpleDecryptStr, which reverses the
                // encrypt-then-UrlEncode order used when the cookie is written.
                username = Helper.SimpleDecryptStr(Server.UrlDecode(Request.Cookies["ddusername"].Value));
                DataTable dt= DBHelper.Instance.ExeDataSet(" select * from users_users where username='" + (username ?? "").Replace("'", "''") + "'").Tables[0];
              
                if (dt.Rows.Count > 0)
                {

                    DataRow dr = dt.Rows[0];
                    // Only an isenable value of "0" blocks login; any other value, including
                    // DBNull (which gives an empty string), counts as enabled.
                    if (dr["isenable"].ToString() == "0")
                    {
                        dt = null;
                        Response.Write("账户被禁用");

                    }
                    else
                    {
                        // Clears these session keys before the new identity's cookies are written.
                        Session["SessionMyUsername"] = null;
                        Session["SessionMyID"] = null;
                        Session["MyRole"] = null;
                        
                        string displayname = dr["displayname"].ToString();
                        string department = dr["department"].ToString();
                        string roles = R.GetUserRolesString(dr["uid"].ToString());

                        // Every userinfo subkey except userid is URL-encoded. The password subkey
                        // is always written empty, and the whole cookie lasts 30 days.
                        HttpContext.Current.Response.Cookies["userinfo"]["userid"] = dr["uid"].ToString();
                        HttpContext.Current.Response.Cookies["userinfo"]["username"] = System.Web.HttpContext.Current.Server.UrlEncode(dr["username"].ToString());
                        HttpContext.Current.Response.Cookies["userinfo"]["avtor"] = System.Web.HttpContext.Current.Server.UrlEncode(dr["avtor"].ToString());
                        HttpContext.Current.Response.Cookies["userinfo"]["displayname"] = System.Web.HttpContext.Current.Server.UrlEncode(dr["displayname"].ToString());
                        HttpContext.Current.Response.Cookies["userinfo"]["deptname"] = System.Web.HttpContext.Current.Server.UrlEncode(dr["Department"].ToString());
                        HttpContext.Current.Response.Cookies["userinfo"]["roles"] = System.Web.HttpContext.Current.Server.UrlEncode(roles);
                        HttpContext.Current.Response.Cookies["userinfo"]["password"] = "";
                        HttpContext.Current.Response.Cookies["userinfo"].Expires = System.DateTime.Now.AddDays(30);
                        HttpContext.Current.Response.Cookies["userinfo"].Path = appPath;

                        // The ticket carries uid as its name and the roles string as user data. It
                        // expires after 7 days while the cookie holding it is kept 30, so the
                        // ticket's own expiry is the shorter limit.
                        System.Web.Security.FormsAuthenticationTicket ticket =
                            new System.Web.Security.FormsAuthenticationTicket(1,
                                dr["uid"].ToString(),
                                System.DateTime.Now,
                                System.DateTime.Now.AddDays(7),
                                true, roles);
                        string cookiestr = System.Web.Security.FormsAuthentication.Encrypt(ticket);
                        HttpCookie ck =new  HttpCookie(System.Web.Security.FormsAuthentication.FormsCookieName, cookiestr);
                        ck.Path = appPath;
                        ck.Expires=  System.DateTime.Now.AddDays(30);
                          HttpContext.Current.Response.Cookies.Add(ck);
                        Response.Redirect("../default.aspx");
                    }
                }
                else
                {
                    // A cookie with the same name and path but a past expiry makes the browser
                    // drop ddusername, so the next request goes to the code branch below.
                    HttpCookie cs = new HttpCookie("ddusername");
                    cs.Value = Server.UrlEncode(Helper.SimpleEncryptStr(username));
                    cs.Expires = System.DateTime.Now.AddDays(-7);

                    cs.Path = appPath;

                   
                    Response.Cookies.Add(cs);

                    Response.Write("账户错误，请重新登录来修复账户");
                }
                
              
            }
            else
            {
                string code = Request.QueryString["code"];
                if (string.IsNullOrEmpty(code))
                {
                    // The ispc flag is carried forward only when it equals 1.
                    if (Request["ispc"]=="1")
                    {
                        Response.Redirect("GetCode_dd.aspx?ispc=1");
                    }
                    else
                    {
                        Response.Redirect("GetCode_dd.aspx");
                    }
                    
                }
                else
                {
                    // A code already in the query string skips GetCode_dd.aspx.
                    Response.Redirect("AutoLogin2.aspx?code=" + code);
                }


                
                
            }

        
        }

        
    }
}
