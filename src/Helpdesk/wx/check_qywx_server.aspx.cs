/*
 * Answers the callback-URL check. It builds a WXBizMsgCrypt from the Event_ token, the Event_ AES
 * key and the CorpID, then passes the msg_signature, timestamp, nonce and echostr query values to
 * VerifyURL. On success the returned echo string is written as the whole response. A nonzero
 * result is logged to err.txt and the response stays empty.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;
using System.Data; using System.Data.SqlClient;
using System.Text;

namespace helpdesk.wx
{
    /// <summary>
    /// 验证服务器
    /// </summary>
    public partial class check_qywx_server : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            string Token = QywxParam.Event_Token;
            string CorpId = QywxParam.CorpID;
            string EncodingAESKey = QywxParam.Event_AESKey;

            if (HttpContext.Current.IsDebuggingEnabled)
            {
                // This is a debug-only trace. "~/err.txt" maps to the site root, while the later
                // "err.txt" calls map relative to this page's folder.
                File.AppendAllText(Server.MapPath("~/err.txt"), CorpId + "-", Encoding.Unicode);
            }

            Tencent.WXBizMsgCrypt wxcpt = new Tencent.WXBizMsgCrypt(Token, EncodingAESKey, CorpId);
            string msg_sign = Request.QueryString["msg_signature"];
            string timestamp = Request.QueryString["timestamp"];
            string nonce = Request.QueryString["nonce"];
            string echostr = Request.QueryString["echostr"];
            if (HttpContext.Current.IsDebuggingEnabled)
            {
                File.AppendAllText(Server.MapPath("err.txt"), msg_sign + "-" + timestamp + "-" + nonce + "-" + echostr, Encoding.Unicode);
            }
            String sEchoStr = "";
            int ret = wxcpt.VerifyURL(msg_sign, timestamp, nonce, echostr, ref sEchoStr);
            if (ret != 0)
            {
                // The failure code is logged whether or not debugging is on.
                File.AppendAllText(Server.MapPath("err.txt"), ret.ToString(), Encoding.Unicode);
                return;

            }
            if (HttpContext.Current.IsDebuggingEnabled)
            {
                File.AppendAllText(Server.MapPath("result.txt"), sEchoStr, Encoding.Unicode);
            }
            // Nothing else may be written to the response, since the caller compares the body with
            // the echo value.
            Response.Write(sEchoStr); //验证URL成功，将sEchoStr返回
        }
    }
}
