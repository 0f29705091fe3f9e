/*
 * Redirects the browser to a Qywx sign-in address built from QywxParam.CorpID, AgentId and the
 * URL-encoded Auto_Login_URL as redirect target. With ispc=1 it uses the qrConnect address and
 * sends state=ispc, which comes back to the callback. Otherwise it uses the oauth2 authorize
 * address with scope snsapi_base.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace helpdesk.wx
{
    public partial class GetCode_qywx : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
                string url = Server.UrlEncode( QywxParam.GetWXKey("Auto_Login_URL").Trim());
            string ispc=Request["ispc"];
            string qywxurl = "";
            if (ispc == "1")
            {
                qywxurl = "https://open.work.weixin.qq.com/wwopen/sso/qrConnect?appid=" + QywxParam.CorpID + "&agentid=" + QywxParam.AgentId
                  + "&redirect_uri=" + url + "&state=ispc";
           
            }
            else
            {
                qywxurl = "https://open.weixin.qq.com/connect/oauth2/authorize?appid=" + QywxParam.CorpID + "&redirect_uri=" + url 
                    + "&response_type=code&scope=snsapi_base&agentid=" + QywxParam.AgentId + "&state=STATE#wechat_redirect";
            }

            Response.Redirect(qywxurl);
        }
    }
}
