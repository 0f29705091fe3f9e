/*
 * Wraps a remote JSON HTTP API whose base URL, keys and login settings come from an XML config
 * file. Every request goes through Call, which joins ApiUrl and a path, sends a GET when there is
 * no body or a JSON POST otherwise, and throws when the reply has a nonzero errcode.
 * GetAccessToken keeps one token in the application-wide cache, and each endpoint method adds it
 * to its query string. GetDdUser walks the department tree breadth-first from department 1 and
 * pages through each department's users. Json.NET fills the plain field classes by matching JSON
 * property names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using DNHelper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dd
{
    public class DdDept
    {
        /// <summary>
        /// Json.NET matches these lower-case fields to the reply's property names, so renaming a
        /// field stops it from being filled.
        /// </summary>
        public int dept_id;
        public string name;
        public int parent_id;
    }

    public class DdUserdetail
    {
        public string userid;
        public string unionid;
        public string name;
        public string email;
        public string mobile;
        public string title;
        /// <summary>
        /// Starts as an empty array, so a reply without dept_id_list gives an empty array and not
        /// null.
        /// </summary>
        public string[] dept_id_list = new string[0];
    }

    public class DdUserinfo
    {
        public string userid;
        public string name;
        public string email;
        public string mobile;
        /// <summary>
        /// Get_Userinfo_By_Name always overwrites this from the reply's dept_id_list.
        /// </summary>
        public string[] department = new string[0];
    }

    public class DdSnsUserinfo
    {
        public string unionid;
    }

    public class DdLoginResult
    {
        public int errcode;
        public DdSnsUserinfo user_info;
    }

    public class DdHttpUtility
    {
        /// <summary>
        /// UTF-8 is used both to encode the body and to decode the reply; UploadString sends a POST
        /// and throws a WebException on an HTTP error status.
        /// </summary>
        public static string SendPostHttpRequestOld(string url, string contentType, string body)
        {
            using (WebClient wc = new WebClient())
            {
                wc.Encoding = Encoding.UTF8;
                wc.Headers[HttpRequestHeader.ContentType] = contentType;
                return wc.UploadString(url, body);
            }
        }
    }

    /// <summary>
    /// 钉钉接口：配置取自 app_data/dd_config.xml，接口地址为其中的 ApiUrl
    /// </summary>
    public class DdParam
    {
        private const string ConfigPath = "~/app_data/dd_config.xml";

        /// <summary>
        /// Reads the config file again on every call, so each property below reflects the file as
        /// it is at the moment it is read.
        /// </summary>
        public static string GetKey(string key)
        {
            return Helper.ReadConfigValue(Helper.ReadConfigXml(ConfigPath), key).ToString();
        }

        public static string AgentId { get { return GetKey("AgentId"); } }
        public static string Auto_Login_URL { get { return GetKey("Auto_Login_URL"); } }
        public static string Login_DingTalk_appID { get { return GetKey("Login_DingTalk_appID"); } }
        public static string Login_DingTalk_appSecret { get { return GetKey("Login_DingTalk_appSecret"); } }

        /// <summary>
        /// 扫码/免登授权地址模板：{appid}、{redirect_uri}
        /// </summary>
        public static string Login_DingTalk_URL { get { return GetKey("Login_DingTalk_URL"); } }

        /// <summary>
        /// 临时授权码换用户信息的地址模板：{appkey}、{timespan}、{sign}
        /// </summary>
        public static string Login_DingTalk_UserInfo
        {
            get { return GetKey("ApiUrl").TrimEnd('/') + "/sns/getuserinfo_bycode?accessKey={appkey}&timestamp={timespan}&signature={sign}"; }
        }

        /// <summary>
        /// 调用接口，errcode 不为 0 时抛出异常
        /// </summary>
        public static JObject Call(string path, object body)
        {
            // The path may carry its own query string, as every caller here passes access_token
            // that way.
            string url = GetKey("ApiUrl").TrimEnd('/') + "/" + path;
            string text;
            if (body == null)
            {
                using (WebClient wc = new WebClient())
                {
                    wc.Encoding = Encoding.UTF8;
                    text = wc.DownloadString(url);
                }
            }
            else
            {
                text = DdHttpUtility.SendPostHttpRequestOld(url, "application/json", JsonConvert.SerializeObject(body));
            }
            JObject result = JObject.Parse(text);
            // A reply without errcode counts as success. For {"errcode":40014,"errmsg":"x"} the
            // exception text is "钉钉接口错误 40014: x".
            if (result["errcode"] != null && (int)result["errcode"] != 0)
            {
                throw new Exception("钉钉接口错误 " + result["errcode"] + ": " + result["errmsg"]);
            }
            return result;
        }

        /// <summary>
        /// access_token，缓存到过期前
        /// </summary>
        public static string GetAccessToken()
        {
            // The token is shared by every request in the application under the one key
            // "dd_token".
            object cached = HttpRuntime.Cache["dd_token"];
            if (cached != null)
            {
                return cached.ToString();
            }
            // The token request also goes through Call, so wrong AppKey or AppSecret values throw
            // here instead of caching anything.
            JObject r = Call("gettoken?appkey=" + HttpUtility.UrlEncode(GetKey("AppKey")) + "&appsecret=" + HttpUtility.UrlEncode(GetKey("AppSecret")), null);
            string token = (string)r["access_token"];
            // The entry expires 300 seconds before the reported lifetime: expires_in 7200 keeps it
            // for 6900 seconds, after which the next call fetches a new token.
            HttpRuntime.Cache.Insert("dd_token", token, null, DateTime.Now.AddSeconds((int)r["expires_in"] - 300), System.Web.Caching.Cache.NoSlidingExpiration);
            return token;
        }

        /// <summary>
        /// Drops the cached token so the next GetAccessToken call fetches a fresh one.
        /// </summary>
        public static void DeleteToken()
        {
            HttpRuntime.Cache.Remove("dd_token");
        }

        /// <summary>
        /// 部门的下一级部门
        /// </summary>
        public static DdDept[] GetDdDept(int parent)
        {
            // Returns only the direct children of parent; the POST body is {"dept_id":parent}.
            return Call("topapi/v2/department/listsub?access_token=" + GetAccessToken(), new { dept_id = parent })["result"].ToObject<DdDept[]>();
        }

        /// <summary>
        /// 全部员工：逐个部门分页读取，按 userid 去重
        /// </summary>
        public static List<DdUserdetail> GetDdUser()
        {
            List<DdUserdetail> users = new List<DdUserdetail>();
            HashSet<string> seen = new HashSet<string>();
            // The list grows while the loop runs, so it works as a queue: if 1 has children 2 and
            // 3, it becomes [1,2,3] and later passes handle 2 and 3.
            List<int> depts = new List<int> { 1 };
            for (int i = 0; i < depts.Count; i++)
            {
                foreach (DdDept d in GetDdDept(depts[i]))
                {
                    depts.Add(d.dept_id);
                }
                // Paging restarts at cursor 0 for each department.
                long cursor = 0;
                while (true)
                {
                    JObject r = (JObject)Call("topapi/v2/user/list?access_token=" + GetAccessToken(), new { dept_id = depts[i], cursor = cursor, size = 100 })["result"];
                    foreach (DdUserdetail u in r["list"].ToObject<List<DdUserdetail>>())
                    {
                        // HashSet.Add returns false for a userid already met in another
                        // department, so such a user is listed once, as the first department read
                        // them.
                        if (seen.Add(u.userid))
                        {
                            users.Add(u);
                        }
                    }
                    // When has_more is false the department is done; otherwise next_cursor is
                    // passed back on the next request.
                    if (!(bool)r["has_more"])
                    {
                        break;
                    }
                    cursor = (long)r["next_cursor"];
                }
            }
            return users;
        }

        public static string Get_Username_By_UnionID(string unionid)
        {
            return (string)Call("topapi/user/getbyunionid?access_token=" + GetAccessToken(), new { unionid = unionid })["result"]["userid"];
        }

        public static DdUserinfo Get_Userinfo_By_Name(string userid)
        {
            // Reads the result object once and uses it for both the typed copy and the department
            // list.
            JObject u = (JObject)Call("topapi/v2/user/get?access_token=" + GetAccessToken(), new { userid = userid })["result"];
            DdUserinfo info = u.ToObject<DdUserinfo>();
            info.department = u["dept_id_list"].ToObject<string[]>();
            return info;
        }
    }

    public class DdHelper
    {
        /// <summary>
        /// 发送工作通知（OA 消息），返回接口的 errmsg
        /// </summary>
        public static string SendNotice(string userid, string title, string content, string source, string url)
        {
            // The anonymous objects serialise to the nested JSON the message endpoint reads, with
            // property names taken from the member names.
            var msg = new { msgtype = "oa", oa = new { message_url = url, head = new { text = source }, body = new { title = title, content = content } } };
            // Because Call throws on a nonzero errcode, a returned errmsg only comes from a
            // successful reply.
            return (string)DdParam.Call("topapi/message/corpconversation/asyncsend_v2?access_token=" + DdParam.GetAccessToken(),
                new { agent_id = DdParam.AgentId, userid_list = userid, msg = msg })["errmsg"];
        }
    }
}
