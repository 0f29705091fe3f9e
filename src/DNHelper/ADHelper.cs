/*
 * Looks up domain user accounts over LDAP and checks their passwords by binding to the directory.
 * Every connection is built by GetEntry from the ad_server setting and a base DN derived from the
 * domain name, and each DirectoryEntry or DirectorySearcher is handed to Release as soon as it is
 * created. SearchAdUsers maps each hit into an ADUserInfo whose Username carries the domain's
 * first label as a prefix. FindByAccount narrows that search to one account. LoginByAccount takes
 * the distinguished name from the found entry's path and binds with it and the given password.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;

namespace DNHelper
{
    /// <summary>
    /// Flat record of one directory user; every field starts as an empty string, and Prop also
    /// yields "" for absent attributes, so readers never get null from a search.
    /// </summary>
    public class ADUserInfo
    {
        public string Username = "";
        public string City = "";
        public string Office = "";
        public string Tel = "";
        public string Fax = "";
        public string Email = "";
        public string Title = "";
        public string Department = "";
        public string Company = "";
        public string DisplayName = "";
        public string Mobile = "";
        public string ADPath = "";
    }

    /// <summary>
    /// 域目录查询与登录；服务器、域名、查询账号取自 web.config 的 ad_server、ad_domain、ad_user、ad_password
    /// </summary>
    public class ADHelper
    {
        /// <summary>
        /// Turns a dotted domain into a base DN by replacing each dot: corp.example.com becomes
        /// corp,DC=example,DC=com and then gets the DC= prefix, giving DC=corp,DC=example,DC=com.
        /// </summary>
        private static string BaseDn(string domain)
        {
            return "DC=" + domain.Replace(".", ",DC=");
        }

        private static DirectoryEntry GetEntry(string domain, string user, string password)
        {
            return new DirectoryEntry("LDAP://" + Helper.GetWebconfig("ad_server") + "/" + BaseDn(domain), user, password, AuthenticationTypes.None);
        }

        /// <summary>
        /// Mono 的目录客户端在关闭连接时，其读线程会抛出未处理的异常并结束整个进程；
        /// 因此不关闭也不终结这些对象，连接由目录服务器在空闲超时后关闭
        /// </summary>
        private static void Release(params System.ComponentModel.Component[] items)
        {
            // Each item is only taken off the finalizer queue; nothing is disposed, so the objects
            // stay usable after this call.
            foreach (System.ComponentModel.Component item in items)
            {
                GC.SuppressFinalize(item);
            }
        }

        private static string Prop(SearchResult sr, string name)
        {
            // Attributes are multi-valued, so only the first value is taken; an attribute that is
            // missing or has no values gives "".
            return sr.Properties.Contains(name) && sr.Properties[name].Count > 0 ? sr.Properties[name][0].ToString() : "";
        }

        public static List<ADUserInfo> SearchAdUsers(string filter)
        {
            // Uses the domain from the ad_domain setting.
            return SearchAdUsers(filter, Helper.GetWebconfig("ad_domain"));
        }

        /// <summary>
        /// 查询域中的用户，filter 为附加的 LDAP 条件
        /// </summary>
        public static List<ADUserInfo> SearchAdUsers(string filter, string domain)
        {
            List<ADUserInfo> list = new List<ADUserInfo>();
            // The first domain label, upper-cased, becomes the account prefix: corp.example.com
            // gives CORP, so sAMAccountName jdoe becomes CORP\jdoe.
            string netbios = domain.Split('.')[0].ToUpper();
            DirectoryEntry entry = GetEntry(domain, Helper.GetWebconfig("ad_user"), Helper.GetWebconfig("ad_password"));
            // The extra filter goes inside the AND, so it must be a whole parenthesized LDAP term,
            // or empty to get every user; sAMAccountName=* keeps only entries that have an account
            // name.
            DirectorySearcher searcher = new DirectorySearcher(entry, "(&(objectClass=user)(sAMAccountName=*)" + filter + ")");
            // Release runs before the search, which works because it closes nothing.
            Release(entry, searcher);
            // Subtree searches everything below the base DN, not only its direct children.
            searcher.SearchScope = SearchScope.Subtree;
            foreach (SearchResult sr in searcher.FindAll())
            {
                ADUserInfo info = new ADUserInfo();
                info.Username = netbios + "\\" + Prop(sr, "sAMAccountName");
                info.City = Prop(sr, "l");
                info.Office = Prop(sr, "physicalDeliveryOfficeName");
                info.Tel = Prop(sr, "telephoneNumber");
                info.Fax = Prop(sr, "facsimileTelephoneNumber");
                info.Email = Prop(sr, "mail");
                info.Title = Prop(sr, "title");
                info.Department = Prop(sr, "department");
                info.Company = Prop(sr, "company");
                info.DisplayName = Prop(sr, "displayName");
                info.Mobile = Prop(sr, "mobile");
                // The full LDAP path is kept because LoginByAccount cuts the DN out of it.
                info.ADPath = sr.Path;
                list.Add(info);
            }
            return list;
        }

        public static List<ADUserInfo> SearchAllAdUsers()
        {
            return SearchAdUsers("");
        }

        /// <summary>
        /// 按账号查找域用户，账号可写作 DOMAIN\account；找不到返回 null
        /// </summary>
        public static ADUserInfo FindByAccount(string user)
        {
            // Only the part after the first backslash is used: CORP\jdoe gives jdoe. The prefix
            // itself is not compared with the domain.
            string account = user.Contains("\\") ? user.Split('\\')[1] : user;
            // Backslash is escaped first so the backslashes added for *, ( and ) are not escaped a
            // second time; a*b becomes a\2ab in the filter.
            List<ADUserInfo> list = SearchAdUsers("(sAMAccountName=" + account.Replace("\\", "\\5c").Replace("*", "\\2a").Replace("(", "\\28").Replace(")", "\\29") + ")");
            // When several entries match, the first result is returned.
            return list.Count == 0 ? null : list[0];
        }

        /// <summary>
        /// 以该账号绑定目录验证密码；账号可写作 DOMAIN\account
        /// </summary>
        public static bool LoginByAccount(string user, string password)
        {
            // An empty password is refused before any bind, because a simple bind with an empty
            // password can succeed as an unauthenticated bind.
            if (string.IsNullOrEmpty(password))
            {
                return false;
            }
            ADUserInfo info = FindByAccount(user);
            if (info == null)
            {
                return false;
            }
            string dn = info.ADPath.Substring(info.ADPath.LastIndexOf('/') + 1);
            try
            {
                // The DN itself serves as the bind user name, against the domain from ad_domain.
                DirectoryEntry entry = GetEntry(Helper.GetWebconfig("ad_domain"), dn, password);
                Release(entry);
                // 读取条目时以该账号绑定，密码错误则抛出异常
                string name = entry.Name;
                return true;
            }
            catch (Exception)
            {
                // Every failure, an unreachable server included, is reported the same way as a
                // wrong password.
                return false;
            }
        }
    }
}
