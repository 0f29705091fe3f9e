/*
 * Gathers page utilities shared across the site: alert scripts, settings read from and written to
 * web.config by parsing the file directly, small XML key/value files under app_data, cache
 * clearing, strings protected with the machine key, checkbox-list helpers and mail sending. Each
 * XML config file is read as a DataSet whose first table holds key and value in its first two
 * columns. ReadConfigXml, ReadConfigValue and UpdateConfigValue rely on that layout, and QywxParam
 * reuses them. Most members need a current HTTP request to map virtual paths.
 */
using System;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Web;
using System.Web.Configuration;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DNHelper
{
    /// <summary>
    /// 通用方法：提示、配置、邮件
    /// </summary>
    public class Helper
    {
        public static string GetCon()
        {
            // Throws when no connection string named ConnectionString exists, because the indexer
            // then returns null.
            return System.Configuration.ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString;
        }

        public static void Result(Page page, string msg)
        {
            // All three alert variants register under the key "result", so only the first one
            // registered on a page during a request is emitted. JavaScriptStringEncode escapes
            // quotes so the text fits inside the single-quoted literal.
            page.ClientScript.RegisterStartupScript(page.GetType(), "result", "<script>alert('" + HttpUtility.JavaScriptStringEncode(msg) + "');</script>");
        }

        public static void Result(Page page, string msg, string url)
        {
            page.ClientScript.RegisterStartupScript(page.GetType(), "result", "<script>alert('" + HttpUtility.JavaScriptStringEncode(msg) + "');location.href='" + HttpUtility.JavaScriptStringEncode(url) + "';</script>");
        }

        public static void ResultRefresh(Page page, string msg)
        {
            // Assigning location.href to itself reloads the page with a GET after the alert, so
            // the form is not posted again.
            page.ClientScript.RegisterStartupScript(page.GetType(), "result", "<script>alert('" + HttpUtility.JavaScriptStringEncode(msg) + "');location.href=location.href;</script>");
        }

        private static System.Xml.XmlDocument LoadWebconfig(out string path)
        {
            path = HttpContext.Current.Server.MapPath("~/web.config");
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            // Whitespace is preserved so that UpdateWebconfig saves the file back with its
            // original formatting.
            doc.PreserveWhitespace = true;
            doc.Load(path);
            return doc;
        }

        /// <summary>
        /// 读 web.config 的 appSettings；每次读文件，刚保存的值立即生效
        /// </summary>
        public static string GetWebconfig(string key)
        {
            string path;
            // Single quotes are removed from the key before it goes into the quoted XPath
            // predicate, so key a'b looks up ab; a missing element gives "".
            System.Xml.XmlElement e = (System.Xml.XmlElement)LoadWebconfig(out path).SelectSingleNode("/configuration/appSettings/add[@key='" + key.Replace("'", "") + "']");
            return e == null ? "" : e.GetAttribute("value");
        }

        public static void UpdateWebconfig(string key, string value)
        {
            string path;
            System.Xml.XmlDocument doc = LoadWebconfig(out path);
            System.Xml.XmlElement e = (System.Xml.XmlElement)doc.SelectSingleNode("/configuration/appSettings/add[@key='" + key.Replace("'", "") + "']");
            if (e == null)
            {
                // A missing key gets a new add element under appSettings; this requires the
                // appSettings element to exist.
                e = doc.CreateElement("add");
                e.SetAttribute("key", key);
                doc.SelectSingleNode("/configuration/appSettings").AppendChild(e);
            }
            e.SetAttribute("value", value);
            // Saving web.config makes ASP.NET restart the application, which drops
            // HttpRuntime.Cache and in-process sessions.
            doc.Save(path);
        }

        public static bool IsUseAd
        {
            // Only the exact value 1 turns directory login on; any other value or a missing key
            // means off.
            get { return GetWebconfig("isusead") == "1"; }
        }

        public static DataSet Readxml(string path)
        {
            DataSet ds = new DataSet();
            // The path is virtual, such as ~/app_data/email.xml.
            ds.ReadXml(HttpContext.Current.Server.MapPath(path));
            return ds;
        }

        public static DataTable ReadConfigXml(string path)
        {
            return Readxml(path).Tables[0];
        }

        /// <summary>
        /// Rows are scanned in order, and the first one whose first column equals key wins; its raw
        /// cell comes back. A missing key gives "".
        /// </summary>
        public static object ReadConfigValue(DataTable dt, string key)
        {
            foreach (DataRow dr in dt.Rows)
            {
                if (dr[0].ToString() == key)
                {
                    return dr[1];
                }
            }
            return "";
        }

        /// <summary>
        /// 扩展名须是 app_data/allow_ext.xml 列表中的一项
        /// </summary>
        public static bool IsAllowedExt(string ext)
        {
            // The allow_ext value is a comma list compared exactly: with jpg,png the call returns
            // true for "png" but not for "PNG" or " png".
            return Array.IndexOf(ReadConfigValue(ReadConfigXml("~/app_data/allow_ext.xml"), "allow_ext").ToString().Split(','), ext) >= 0;
        }

        public static void UpdateConfigValue(string path, DataTable dt, string[] keys, string[] values)
        {
            for (int i = 0; i < keys.Length; i++)
            {
                // The key is quoted for DataTable.Select with any single quote doubled, so keys
                // containing an apostrophe still match.
                DataRow[] rows = dt.Select(dt.Columns[0].ColumnName + "='" + keys[i].Replace("'", "''") + "'");
                if (rows.Length > 0)
                {
                    // Only the first matching row is changed.
                    rows[0][1] = values[i];
                }
                else
                {
                    // New keys are added as key/value rows, which needs a table of at least two
                    // columns.
                    dt.Rows.Add(keys[i], values[i]);
                }
            }
            // The whole DataSet, not just this table, is written to the path and replaces the
            // file.
            dt.DataSet.WriteXml(HttpContext.Current.Server.MapPath(path));
        }

        /// <summary>
        /// 清空缓存；prefix 不为空时只清除以它开头的键
        /// </summary>
        public static void Refresh(string prefix)
        {
            // Keys are collected first and removed in a second pass, so the cache is not modified
            // while it is being enumerated.
            System.Collections.ArrayList keys = new System.Collections.ArrayList();
            foreach (System.Collections.DictionaryEntry de in HttpRuntime.Cache)
            {
                // An empty prefix matches every key, so Refresh() clears the whole cache,
                // including the Sec_ permission levels and the cached access tokens.
                if (de.Key.ToString().StartsWith(prefix))
                {
                    keys.Add(de.Key.ToString());
                }
            }
            foreach (string key in keys)
            {
                HttpRuntime.Cache.Remove(key);
            }
        }

        public static void Refresh()
        {
            Refresh("");
        }

        public static string GetFullUrl(string path)
        {
            Uri url = HttpContext.Current.Request.Url;
            return url.Scheme + "://" + url.Authority + AppHelper.GetAppPath() + path;
        }

        public static string GetRand(int length)
        {
            // Seeding from a GUID hash gives calls made in quick succession different sequences,
            // which a time-based seed may not.
            Random rnd = new Random(Guid.NewGuid().GetHashCode());
            StringBuilder sb = new StringBuilder();
            // The first digit is 1–9, so the result never starts with 0; it also means at least
            // one digit is returned even when length is 0 or negative.
            sb.Append(rnd.Next(1, 10));
            while (sb.Length < length)
            {
                sb.Append(rnd.Next(0, 10));
            }
            return sb.ToString();
        }

        public static string SimpleEncryptStr(string str)
        {
            // MachineKey.Protect encrypts and signs with the machine key and this purpose string,
            // so only SimpleDecryptStr, using the same purpose on the same key, reads it back.
            // Null is treated as "".
            byte[] data = System.Web.Security.MachineKey.Protect(Encoding.UTF8.GetBytes(str ?? ""), "ddusername");
            // UrlTokenEncode produces a base64 variant that can go into a URL without escaping.
            return HttpServerUtility.UrlTokenEncode(data);
        }

        public static string SimpleDecryptStr(string str)
        {
            try
            {
                byte[] data = HttpServerUtility.UrlTokenDecode(str ?? "");
                // UrlTokenDecode gives null for malformed text, and Unprotect throws for data that
                // fails verification; both paths end as "".
                byte[] plain = data == null ? null : System.Web.Security.MachineKey.Unprotect(data, "ddusername");
                return plain == null ? "" : Encoding.UTF8.GetString(plain);
            }
            catch
            {
                return "";
            }
        }

        public static void SetCheckBoxListValue(string values, CheckBoxList cbl)
        {
            // Values may be separated by semicolons or commas and are matched exactly against each
            // item's Value; items not listed are deselected.
            string[] arr = values.Split(';', ',');
            foreach (ListItem item in cbl.Items)
            {
                item.Selected = Array.IndexOf(arr, item.Value) >= 0;
            }
        }

        public static string GetCheckBoxListText(CheckBoxList cbl)
        {
            string result = "";
            foreach (ListItem item in cbl.Items)
            {
                if (item.Selected)
                {
                    // Each selected Text is followed by a semicolon, so two selections give A;B;
                    // and none gives "". Texts are returned here while SetCheckBoxListValue
                    // matches Values, so the two round-trip only when text equals value.
                    result += item.Text + ";";
                }
            }
            return result;
        }

        /// <summary>
        /// 按 web.config 的 isusenetsendmail 选择 SMTP 或 EWS 发信
        /// </summary>
        public static void Sendmail(string to, string subject, string body)
        {
            // Only the exact value 0 selects EWS; a missing setting falls through to SMTP.
            if (GetWebconfig("isusenetsendmail") == "0")
            {
                SendmailViaEWS(to, subject, body);
            }
            else
            {
                SendmailViaNet(to, subject, body);
            }
        }

        public static void SendmailViaNet(string to, string subject, string body)
        {
            DataTable dt = ReadConfigXml("~/app_data/email.xml");
            MailMessage msg = new MailMessage();
            msg.From = new MailAddress(ReadConfigValue(dt, "mail").ToString(), ReadConfigValue(dt, "friendlyname").ToString());
            msg.To.Add(to);
            msg.Subject = subject;
            msg.Body = body;
            msg.IsBodyHtml = true;
            msg.BodyEncoding = Encoding.UTF8;
            msg.SubjectEncoding = Encoding.UTF8;
            // port must be an integer string, otherwise int.Parse throws before anything is sent.
            SmtpClient client = new SmtpClient(ReadConfigValue(dt, "smtp").ToString(), int.Parse(ReadConfigValue(dt, "port").ToString()));
            client.EnableSsl = ReadConfigValue(dt, "isssl").ToString() == "1";
            // Credentials are set only when a username is configured; otherwise the message is
            // sent without authentication.
            if (ReadConfigValue(dt, "username").ToString() != "")
            {
                client.Credentials = new NetworkCredential(ReadConfigValue(dt, "username").ToString(), ReadConfigValue(dt, "password").ToString());
            }
            client.Send(msg);
        }

        public static void SendmailViaEWS(string to, string subject, string body)
        {
            DataTable dt = ReadConfigXml("~/app_data/email.xml");
            // Builds an EWS CreateItem request with SendAndSaveCopy, so the server both sends the
            // message and keeps a copy. Every inserted value is HTML-encoded, so an HTML body
            // travels as escaped text inside Body and is decoded back by the XML parser.
            string soap = "<?xml version=\"1.0\" encoding=\"utf-8\"?>"
                + "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\" xmlns:m=\"http://schemas.microsoft.com/exchange/services/2006/messages\">"
                + "<soap:Header><t:RequestServerVersion Version=\"" + HttpUtility.HtmlEncode(ReadConfigValue(dt, "ews_exchangeversion").ToString()) + "\"/></soap:Header>"
                + "<soap:Body><m:CreateItem MessageDisposition=\"SendAndSaveCopy\"><m:Items><t:Message>"
                + "<t:Subject>" + HttpUtility.HtmlEncode(subject) + "</t:Subject>"
                + "<t:Body BodyType=\"HTML\">" + HttpUtility.HtmlEncode(body) + "</t:Body>"
                + "<t:From><t:Mailbox><t:EmailAddress>" + HttpUtility.HtmlEncode(ReadConfigValue(dt, "ews_mail").ToString()) + "</t:EmailAddress></t:Mailbox></t:From>"
                + "<t:ToRecipients><t:Mailbox><t:EmailAddress>" + HttpUtility.HtmlEncode(to) + "</t:EmailAddress></t:Mailbox></t:ToRecipients>"
                + "</t:Message></m:Items></m:CreateItem></soap:Body></soap:Envelope>";
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(ReadConfigValue(dt, "ews_exchangewebservice").ToString());
            req.Method = "POST";
            req.ContentType = "text/xml; charset=utf-8";
            // PreAuthenticate sends the credentials with later requests to the same URI once the
            // first one has authenticated.
            req.PreAuthenticate = true;
            req.Credentials = new NetworkCredential(ReadConfigValue(dt, "ews_username").ToString(), ReadConfigValue(dt, "ews_password").ToString(), ReadConfigValue(dt, "ews_domain").ToString());
            byte[] data = Encoding.UTF8.GetBytes(soap);
            using (Stream s = req.GetRequestStream())
            {
                s.Write(data, 0, data.Length);
            }
            using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
            using (StreamReader sr = new StreamReader(resp.GetResponseStream()))
            {
                string result = sr.ReadToEnd();
                // Success is detected by searching the raw response for ResponseClass="Success";
                // anything else throws with the whole response as the message. HTTP error statuses
                // throw earlier, from GetResponse.
                if (!result.Contains("ResponseClass=\"Success\""))
                {
                    throw new Exception(result);
                }
            }
        }
    }
}
