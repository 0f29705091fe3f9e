/*
 * Tracks who is logged in and maintains local users, roles and departments. SignIn writes three
 * things: a userinfo cookie with display data, a forms ticket whose name is the uid and whose user
 * data is the role list, and session values. The UserHelper getters call Load, which rebuilds an
 * empty session from a valid ticket. They then read the session and, when there is none, fall back
 * to the ticket or the cookie. PageSecurity and R use these roles, and LoginAd expects the
 * directory password to have been checked already.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI.WebControls;

namespace DNHelper
{
    /// <summary>
    /// 当前登录用户：票据名为 uid，票据数据为角色，会话键 SessionMyID、SessionMyUsername、MyRole
    /// </summary>
    public class UserHelper
    {
        private static FormsAuthenticationTicket GetTicket()
        {
            // This is the configured forms cookie name, the same one SignIn writes.
            HttpCookie ck = HttpContext.Current.Request.Cookies[FormsAuthentication.FormsCookieName];
            if (ck == null || string.IsNullOrEmpty(ck.Value))
            {
                return null;
            }
            try
            {
                FormsAuthenticationTicket ticket = FormsAuthentication.Decrypt(ck.Value);
                // A missing, undecryptable or expired ticket gives null, which every caller treats
                // as anonymous.
                return ticket == null || ticket.Expired ? null : ticket;
            }
            catch
            {
                return null;
            }
        }

        private static void Load()
        {
            HttpContext context = HttpContext.Current;
            // A session that already holds SessionMyID is taken as loaded.
            if (context.Session != null && context.Session["SessionMyID"] != null)
            {
                return;
            }
            FormsAuthenticationTicket ticket = GetTicket();
            int uid;
            if (ticket == null || !int.TryParse(ticket.Name, out uid))
            {
                return;
            }
            // The uid must still exist in users_users, otherwise the session is left empty.
            DataTable dt = UsersHelper.GetUserInfoById(uid);
            // Without a session nothing can be stored, and the getters read the ticket directly
            // instead.
            if (dt.Rows.Count == 0 || context.Session == null)
            {
                return;
            }
            context.Session["SessionMyID"] = uid;
            context.Session["SessionMyUsername"] = dt.Rows[0]["username"].ToString();
            // Roles come from the ticket as fixed at sign-in, not from users_usersinroles.
            context.Session["MyRole"] = ticket.UserData;
        }

        public static int GetUserId
        {
            get
            {
                Load();
                HttpContext context = HttpContext.Current;
                if (context.Session != null && context.Session["SessionMyID"] != null)
                {
                    return (int)context.Session["SessionMyID"];
                }
                FormsAuthenticationTicket ticket = GetTicket();
                int uid;
                // Without a session the uid is read straight from the ticket; 0 means anonymous.
                return ticket != null && int.TryParse(ticket.Name, out uid) ? uid : 0;
            }
        }

        public static string GetUserName
        {
            get
            {
                Load();
                HttpContext context = HttpContext.Current;
                if (context.Session != null && context.Session["SessionMyUsername"] != null)
                {
                    return context.Session["SessionMyUsername"].ToString();
                }
                HttpCookie ck = context.Request.Cookies["userinfo"];
                // Without a session the name comes from the URL-decoded userinfo cookie, and only
                // when a ticket uid is present.
                return GetUserId > 0 && ck != null ? HttpUtility.UrlDecode(ck["username"] ?? "") : "";
            }
        }

        public static string GetRoles
        {
            get
            {
                Load();
                HttpContext context = HttpContext.Current;
                if (context.Session != null && context.Session["MyRole"] != null)
                {
                    return context.Session["MyRole"].ToString();
                }
                FormsAuthenticationTicket ticket = GetTicket();
                // Roles form a semicolon list ending with a semicolon, such as
                // administrators;editors;.
                return ticket == null ? "" : ticket.UserData;
            }
        }

        public static bool IsInRole(string role)
        {
            // Matching is exact and case-sensitive against the split list.
            return Array.IndexOf(GetRoles.Split(';'), role) >= 0;
        }
    }

    public class R
    {
        public static string GetUserRolesString(string uid)
        {
            // uid must parse as an integer, otherwise int.Parse throws.
            return UsersHelper.GetUserRolesString(int.Parse(uid));
        }

        public static bool IsAdmin
        {
            get { return UserHelper.IsInRole("administrators"); }
        }
    }

    /// <summary>
    /// 用户、角色、部门的维护与登录
    /// </summary>
    public class UsersHelper
    {
        public static string HashPassword(string password)
        {
            // Stored passwords are the hex MD5 of the text as produced here, so Login compares
            // hashes; null hashes the same as "".
            return FormsAuthentication.HashPasswordForStoringInConfigFile(password ?? "", "MD5");
        }

        public static DataTable GetUserInfoById(int uid)
        {
            return DBHelper.Instance.ExeDataSet("select * from users_users where uid=@uid", new SqlParameter[] { new SqlParameter("@uid", uid) }).Tables[0];
        }

        public static DataTable GetAllRoles()
        {
            return DBHelper.Instance.ExeDataSet("select * from users_roles order by rolename").Tables[0];
        }

        public static string GetUserRolesString(int uid)
        {
            // Rows admin and editors give "admin;editors;", and no rows give "".
            DataTable dt = DBHelper.Instance.ExeDataSet("select rolename from users_usersinroles where uid=@uid", new SqlParameter[] { new SqlParameter("@uid", uid) }).Tables[0];
            string roles = "";
            foreach (DataRow dr in dt.Rows)
            {
                roles += dr["rolename"].ToString() + ";";
            }
            return roles;
        }

        public static void UpdateUserRoles(int uid, string[] roles)
        {
            // All existing links are deleted before the new ones are inserted, each in its own
            // command without a transaction; empty role names are skipped.
            DBHelper.Instance.ExeNonquery("delete from users_usersinroles where uid=@uid", new SqlParameter[] { new SqlParameter("@uid", uid) });
            foreach (string role in roles)
            {
                if (role != "")
                {
                    DBHelper.Instance.ExeNonquery("insert into users_usersinroles(uid,rolename) values(@uid,@rolename)", new SqlParameter[] { new SqlParameter("@uid", uid), new SqlParameter("@rolename", role) });
                }
            }
        }

        /// <summary>
        /// 记录登录：userinfo Cookie、表单票据（名为 uid，数据为角色）、会话
        /// </summary>
        public static void SignIn(DataRow dr)
        {
            HttpContext context = HttpContext.Current;
            string appPath = AppHelper.GetAppPath();
            // Roles are read once here and frozen into the ticket, cookie and session, so later
            // role changes apply only after the next sign-in.
            string roles = GetUserRolesString(int.Parse(dr["uid"].ToString()));
            HttpCookie info = new HttpCookie("userinfo");
            info["userid"] = dr["uid"].ToString();
            // Text values are URL-encoded to fit in the cookie; GetUserName decodes username on
            // the way back.
            info["username"] = context.Server.UrlEncode(dr["username"].ToString());
            info["avtor"] = context.Server.UrlEncode(dr["avtor"].ToString());
            info["displayname"] = context.Server.UrlEncode(dr["displayname"].ToString());
            info["deptname"] = context.Server.UrlEncode(dr["department"].ToString());
            info["roles"] = context.Server.UrlEncode(roles);
            info["password"] = "";
            info.Expires = DateTime.Now.AddDays(30);
            info.Path = appPath;
            context.Response.Cookies.Add(info);
            // Version 1 ticket named by uid, persistent and valid for 7 days; that expiry, not the
            // cookie's 30 days, decides when GetTicket rejects it.
            FormsAuthenticationTicket ticket = new FormsAuthenticationTicket(1, dr["uid"].ToString(), DateTime.Now, DateTime.Now.AddDays(7), true, roles);
            HttpCookie ck = new HttpCookie(FormsAuthentication.FormsCookieName, FormsAuthentication.Encrypt(ticket));
            ck.Path = appPath;
            ck.Expires = DateTime.Now.AddDays(30);
            context.Response.Cookies.Add(ck);
            if (context.Session != null)
            {
                // The session is filled directly so the current request sees the user without
                // going through Load.
                context.Session["SessionMyID"] = int.Parse(dr["uid"].ToString());
                context.Session["SessionMyUsername"] = dr["username"].ToString();
                context.Session["MyRole"] = roles;
            }
        }

        /// <summary>
        /// 用户名密码登录，成功返回 uid，否则 0
        /// </summary>
        public static int Login(string username, string password)
        {
            // Only enabled accounts match, and the password is compared in hashed form.
            DataTable dt = DBHelper.Instance.ExeDataSet("select * from users_users where username=@username and password=@password and isenable=1",
                new SqlParameter[] { new SqlParameter("@username", username), new SqlParameter("@password", HashPassword(password)) }).Tables[0];
            if (dt.Rows.Count == 0)
            {
                return 0;
            }
            SignIn(dt.Rows[0]);
            return int.Parse(dt.Rows[0]["uid"].ToString());
        }

        /// <summary>
        /// 域账号已验证后以 DOMAIN\account 登录，并像域用户同步一样写入目录中的资料：本地没有时创建，已有时更新
        /// </summary>
        public static int LoginAd(string username)
        {
            ADUserInfo item = ADHelper.FindByAccount(username);
            // item is null when the account is not found, and the next line then throws, so the
            // caller must have verified the account first; @domain is the prefix of Username, CORP
            // for CORP\jdoe, stored in area.
            SqlParameter[] p = {
                new SqlParameter("@username", item.Username), new SqlParameter("@city", item.City), new SqlParameter("@office", item.Office),
                new SqlParameter("@tel", item.Tel), new SqlParameter("@fax", item.Fax), new SqlParameter("@email", item.Email), new SqlParameter("@title", item.Title),
                new SqlParameter("@department", item.Department), new SqlParameter("@company", item.Company), new SqlParameter("@displayname", item.DisplayName),
                new SqlParameter("@mobile", item.Mobile), new SqlParameter("@adpath", item.ADPath), new SqlParameter("@domain", item.Username.Split('\\')[0])
            };
            // New users get every directory field; existing users get only department, email, tel
            // and office refreshed, so other local edits survive. The final select returns the row
            // in both cases.
            DataTable dt = DBHelper.Instance.ExeDataSet(@"if(not exists(select * from users_users where username=@username))
                begin insert into users_users(adpath,username,city,office,tel,fax,email,title,department,company,displayname,mobile,area)
                values(@adpath,@username,@city,@office,@tel,@fax,@email,@title,@department,@company,@displayname,@mobile,@domain) end
                else begin update users_users set department=@department,email=@email,tel=@tel,office=@office where username=@username end
                select * from users_users where username=@username", p).Tables[0];
            SignIn(dt.Rows[0]);
            return int.Parse(dt.Rows[0]["uid"].ToString());
        }

        public static void Logout()
        {
            HttpContext context = HttpContext.Current;
            // SignOut expires the forms cookie on its configured path, and the expired cookie
            // added below covers the application path that SignIn used.
            FormsAuthentication.SignOut();
            HttpCookie ck = new HttpCookie(FormsAuthentication.FormsCookieName, "");
            ck.Path = AppHelper.GetAppPath();
            ck.Expires = DateTime.Now.AddDays(-1);
            context.Response.Cookies.Add(ck);
            HttpCookie info = new HttpCookie("userinfo", "");
            info.Path = AppHelper.GetAppPath();
            info.Expires = DateTime.Now.AddDays(-1);
            context.Response.Cookies.Add(info);
            if (context.Session != null)
            {
                // Abandon takes effect at the end of the request, so the keys are also cleared to
                // make the getters see an anonymous user for the rest of this one.
                context.Session.Abandon();
                context.Session["SessionMyID"] = null;
                context.Session["SessionMyUsername"] = null;
                context.Session["MyRole"] = null;
            }
        }

        public static int AddUser(string username, string password, string displayname, string office, string fax, string tel, string email, string department,
            string avtor, string sex, string title, string staffcode, string intro, string mobile, string company)
        {
            SqlParameter[] p = {
                new SqlParameter("@username", username), new SqlParameter("@password", HashPassword(password)), new SqlParameter("@displayname", displayname),
                new SqlParameter("@office", office), new SqlParameter("@fax", fax), new SqlParameter("@tel", tel), new SqlParameter("@email", email),
                new SqlParameter("@department", department), new SqlParameter("@avtor", avtor), new SqlParameter("@sex", sex), new SqlParameter("@title", title),
                new SqlParameter("@staffcode", staffcode), new SqlParameter("@intro", intro), new SqlParameter("@mobile", mobile), new SqlParameter("@company", company)
            };
            // Returns 0 when the username is taken, otherwise the new uid; scope_identity comes
            // back as a decimal, which Convert.ToInt32 turns into an int.
            object id = DBHelper.Instance.ExeScalar(@"if(exists(select * from users_users where username=@username)) begin select 0 end
                else begin insert into users_users(username,password,displayname,office,fax,tel,email,department,avtor,sex,title,staffcode,intro,mobile,company)
                values(@username,@password,@displayname,@office,@fax,@tel,@email,@department,@avtor,@sex,@title,@staffcode,@intro,@mobile,@company) select scope_identity() end", p);
            return Convert.ToInt32(id);
        }

        /// <summary>
        /// 更新用户，密码为空时不改密码
        /// </summary>
        public static void UpdateUser(int uid, string username, string password, string email, string department, string displayname, string tel, string fax,
            string office, string title, string staffcode, string avtor, string sex, string intro, string mobile, string company)
        {
            SqlParameter[] p = {
                new SqlParameter("@uid", uid), new SqlParameter("@username", username), new SqlParameter("@email", email), new SqlParameter("@department", department),
                new SqlParameter("@displayname", displayname), new SqlParameter("@tel", tel), new SqlParameter("@fax", fax), new SqlParameter("@office", office),
                new SqlParameter("@title", title), new SqlParameter("@staffcode", staffcode), new SqlParameter("@avtor", avtor), new SqlParameter("@sex", sex),
                new SqlParameter("@intro", intro), new SqlParameter("@mobile", mobile), new SqlParameter("@company", company)
            };
            // Every profile field is overwritten, so callers must pass current values for fields
            // they are not changing.
            DBHelper.Instance.ExeNonquery(@"update users_users set username=@username,email=@email,department=@department,displayname=@displayname,tel=@tel,fax=@fax,
                office=@office,title=@title,staffcode=@staffcode,avtor=@avtor,sex=@sex,intro=@intro,mobile=@mobile,company=@company where uid=@uid", p);
            // The password is updated in a separate command, and only when a non-empty one is
            // given.
            if (!string.IsNullOrEmpty(password))
            {
                DBHelper.Instance.ExeNonquery("update users_users set password=@password where uid=@uid", new SqlParameter[] { new SqlParameter("@password", HashPassword(password)), new SqlParameter("@uid", uid) });
            }
        }

        public static void DeleteUser(int uid)
        {
            SqlParameter[] p = { new SqlParameter("@uid", uid) };
            // Role links are removed before the user row, in one batch.
            DBHelper.Instance.ExeNonquery("delete from users_usersinroles where uid=@uid delete from users_users where uid=@uid", p);
        }

        public static void BindDept(DropDownList ddl, bool all)
        {
            ddl.Items.Clear();
            if (all)
            {
                // The empty value marks the all option.
                ddl.Items.Add(new ListItem("全部", ""));
            }
            DataTable dt = DBHelper.Instance.ExeDataSet("select catname from users_dept order by orderid,id").Tables[0];
            foreach (DataRow dr in dt.Rows)
            {
                // The department name serves as both text and value.
                ddl.Items.Add(new ListItem(dr["catname"].ToString(), dr["catname"].ToString()));
            }
        }
    }
}
