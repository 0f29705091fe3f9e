/*
 * Signs a user in from the login form. If Helper.IsUseAd is set, ADHelper checks the account and
 * password, and UsersHelper.LoginAd then maps the account name to a local user id. Otherwise
 * UsersHelper.Login checks both fields and returns the id. On success the id is passed as the user
 * name to GetRedirectUrl. On failure a message is shown and the page stays.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;



using System.Data.SqlClient;

namespace Helpdesk
{
    public class Login : System.Web.UI.Page
    {
        protected HtmlForm form1;
        protected TextBox txt_username;
        protected RequiredFieldValidator RequiredFieldValidator2;
        protected TextBox txt_pwd;
        protected RequiredFieldValidator RequiredFieldValidator3;
        protected Button Button1;

        protected void Page_Load(object sender, EventArgs e)
        {


        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            // Drops the current session first, so even a failed attempt leaves the caller without
            // the earlier session data.
            Session.Abandon();

            if (Helper.IsUseAd)
            {
                bool isLogin = ADHelper.LoginByAccount(txt_username.Text, txt_pwd.Text);
                if (!isLogin)
                {
                    Helper.Result(this, "登录失败");

                    return;
                }



                // The directory check has already passed, so only the account name is needed to
                // find the local id.
                int userId = UsersHelper.LoginAd(txt_username.Text);


                // GetRedirectUrl returns the page named in ReturnUrl, or the configured default
                // page.
                Response.Redirect(FormsAuthentication.GetRedirectUrl(userId.ToString(), true));

            }
            else 
            { 
                LoginForm();
            }
        }

        public void LoginForm()
        {
            int userid=UsersHelper.Login(txt_username.Text, txt_pwd.Text);

            // UsersHelper.Login signals failure with an id of zero or less; any positive id counts
            // as a match.
            if (userid > 0)
            {
              
                Response.Redirect(FormsAuthentication.GetRedirectUrl(userid.ToString(), true));
            }
            else
            { 
                Helper.Result(this,"用户名或者密码错误");
            
            }
        }
    }
}
