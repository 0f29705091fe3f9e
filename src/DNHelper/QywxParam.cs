/*
 * Wraps the WeCom server API. Settings are read from app_data/qywx_config.xml on every access, and
 * access tokens are fetched and cached. Departments and members can be listed, an OAuth code
 * resolved to a member id and text messages sent. Every request goes through Call, which prefixes
 * ApiUrl and turns a nonzero errcode into an exception; data methods first get a token from
 * GetAccessToken, which serves it from HttpRuntime.Cache until shortly before expiry. The small
 * classes are JSON shapes filled by Json.NET, which matches their field names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DNHelper
{
    public class QywxDept
    {
        public long id;
        public string name;
        public long parentid;
        public long order;
    }

    public class QywxUserdetail
    {
        public string userid;
        public string name;
        /// <summary>
        /// Defaults to a single 0 so department[0] has a value when the response omits the field;
        /// Json.NET replaces the array when the field is present.
        /// </summary>
        public long[] department = new long[] { 0 };
        public long main_department;
        public string position;
        public string mobile;
        public string email;
        public string telephone;
    }

    public class qywxBasicInfo
    {
        public string UserId;
    }

    /// <summary>
    /// 企业微信接口：配置取自 app_data/qywx_config.xml，接口地址为其中的 ApiUrl
    /// </summary>
    public class QywxParam
    {
        private const string ConfigPath = "~/app_data/qywx_config.xml";

        public static string GetWXKey(string key)
        {
            // The XML file is read and parsed on every call, so each property below reads it
            // again; a missing key gives "".
            return Helper.ReadConfigValue(Helper.ReadConfigXml(ConfigPath), key).ToString();
        }

        public static string CorpID { get { return GetWXKey("CorpID"); } }
        public static string AgentId { get { return GetWXKey("AgentId"); } }
        public static string Event_Token { get { return GetWXKey("Event_Token"); } }
        public static string Event_AESKey { get { return GetWXKey("Event_AESKey"); } }
        public static string Msg_Token { get { return GetWXKey("Msg_Token"); } }
        public static string Msg_AESKey { get { return GetWXKey("Msg_AESKey"); } }

        /// <summary>
        /// 调用接口，errcode 不为 0 时抛出异常
        /// </summary>
        public static JObject Call(string path, string body)
        {
            // Trailing slashes on ApiUrl are trimmed so the join has exactly one slash; path
            // carries its own query string.
            string url = GetWXKey("ApiUrl").TrimEnd('/') + "/" + path;
            using (WebClient wc = new WebClient())
            {
                wc.Encoding = Encoding.UTF8;
                // A null body sends a GET; any other body, empty included, is POSTed as a string.
                string text = body == null ? wc.DownloadString(url) : wc.UploadString(url, body);
                JObject result = JObject.Parse(text);
                // Responses without an errcode pass through, and errcode 0 means success.
                if (result["errcode"] != null && (int)result["errcode"] != 0)
                {
                    throw new Exception("企业微信接口错误 " + result["errcode"] + ": " + result["errmsg"]);
                }
                return result;
            }
        }

        /// <summary>
        /// access_token，缓存到过期前；isapp 为应用的 AppSecret，否则为通讯录的 Secret
        /// </summary>
        public static string GetAccessToken(bool isapp)
        {
            // App and contacts tokens are cached under separate keys because they come from
            // different secrets.
            string key = isapp ? "qywx_token_app" : "qywx_token";
            object cached = HttpRuntime.Cache[key];
            if (cached != null)
            {
                return cached.ToString();
            }
            JObject r = Call("gettoken?corpid=" + HttpUtility.UrlEncode(CorpID) + "&corpsecret=" + HttpUtility.UrlEncode(GetWXKey(isapp ? "AppSecret" : "Secret")), null);
            string token = (string)r["access_token"];
            // The entry expires 300 seconds before the token does: with expires_in 7200 it is
            // dropped after 6900 seconds, so a cached token has at least five minutes left when it
            // is handed out.
            HttpRuntime.Cache.Insert(key, token, null, DateTime.Now.AddSeconds((int)r["expires_in"] - 300), System.Web.Caching.Cache.NoSlidingExpiration);
            return token;
        }

        public static string GetAppAccessToken()
        {
            return GetAccessToken(true);
        }

        public static void DeleteToken()
        {
            // Forces both tokens to be fetched again on next use.
            HttpRuntime.Cache.Remove("qywx_token_app");
            HttpRuntime.Cache.Remove("qywx_token");
        }

        public static QywxDept[] GetQywxDept(bool isapp)
        {
            JObject r = Call("department/list?access_token=" + GetAccessToken(isapp), null);
            return r["department"].ToObject<QywxDept[]>();
        }

        public static List<QywxUserdetail> GetQywxUser(bool isapp)
        {
            // Lists from department 1 with fetch_child=1; fields absent from each userlist item
            // keep their defaults.
            JObject r = Call("user/list?access_token=" + GetAccessToken(isapp) + "&department_id=1&fetch_child=1", null);
            return r["userlist"].ToObject<List<QywxUserdetail>>();
        }

        public static QywxUserdetail GetSingleQywxUser(string userid)
        {
            // Always uses the app token; the whole response object is mapped, so errcode and
            // errmsg are simply ignored here.
            return Call("user/get?access_token=" + GetAccessToken(true) + "&userid=" + HttpUtility.UrlEncode(userid), null).ToObject<QywxUserdetail>();
        }

        /// <summary>
        /// 网页授权的 code 换取成员 UserId
        /// </summary>
        public static qywxBasicInfo GetUserInfo(string code)
        {
            // Only the UserId field of the response is kept.
            return Call("user/getuserinfo?access_token=" + GetAccessToken(true) + "&code=" + HttpUtility.UrlEncode(code), null).ToObject<qywxBasicInfo>();
        }
    }

    public class WxHelper
    {
        /// <summary>
        /// 以应用发送文本消息，返回接口的 errmsg
        /// </summary>
        public static string SendNotice(string touser, string content)
        {
            // The anonymous object serializes to {touser, msgtype:"text", agentid,
            // text:{content}}, with agentid sent as the configured string.
            string body = JsonConvert.SerializeObject(new { touser = touser, msgtype = "text", agentid = QywxParam.AgentId, text = new { content = content } });
            // Because Call throws on a nonzero errcode, the errmsg returned here always comes from
            // a successful call.
            return (string)QywxParam.Call("message/send?access_token=" + QywxParam.GetAppAccessToken(), body)["errmsg"];
        }
    }
}
