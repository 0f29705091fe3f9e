/*
 * Builds the login URL from Dd.DdParam settings by filling its {appid} and {redirect_uri}
 * placeholders, then redirects the browser there. With ispc=1 it also swaps the path and scope
 * text for their qrconnect and snsapi_login forms.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace helpdesk.dd
{
    public partial class GetCode_dd : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {


            string url = Dd.DdParam.Auto_Login_URL;
            // Encoding keeps the callback URL intact as a single query value.
            url = Server.UrlEncode(url);
            string appid= Dd.DdParam.Login_DingTalk_appID;
            string Login_DingTalk_URL=Dd.DdParam.Login_DingTalk_URL;
            //钉钉客户端//PC
            Login_DingTalk_URL = Login_DingTalk_URL.Replace("{appid}", appid);
            Login_DingTalk_URL = Login_DingTalk_URL.Replace("{redirect_uri}", url);
            if (Request["ispc"]=="1")
            {
                Login_DingTalk_URL=Login_DingTalk_URL.Replace("oauth2/sns_authorize", "qrconnect");
                Login_DingTalk_URL = Login_DingTalk_URL.Replace("=snsapi_auth", "=snsapi_login");
            }
                Response.Redirect(Login_DingTalk_URL);
        }
    }
}
