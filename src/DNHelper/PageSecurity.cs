/*
 * Works out the current user's highest access level on one knowledge-base tree node and caches it
 * per node and user id. Administrators get level 2 at once. Everyone else gets the largest
 * attribute among the node's kb_security rows whose name equals their user name or one of their
 * roles, or -1 when no row matches.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;

namespace DNHelper
{
    /// <summary>
    /// 知识库目录权限（kb_security.attribute：0 读，1 写，2 高级用户）；管理员拥有全部权限
    /// </summary>
    public class PageSecurity
    {
        /// <summary>
        /// Stays -1 when no row matches, which grants neither write nor design.
        /// </summary>
        private readonly int level = -1;

        public PageSecurity(int treeid)
        {
            if (UserHelper.IsInRole("administrators"))
            {
                level = 2;
                return;
            }
            // Node 12 and user 7 give the key Sec_12_7; every anonymous user has id 0 and so
            // shares one key per node.
            string key = "Sec_" + treeid + "_" + UserHelper.GetUserId;
            object cached = HttpRuntime.Cache[key];
            if (cached != null)
            {
                // Cached levels are inserted with no expiry, so kb_security changes take effect
                // only after Helper.Refresh("Sec_") or a cache eviction.
                level = (int)cached;
                return;
            }
            DataTable dt = DBHelper.Instance.ExeDataSet("select name, attribute from kb_security where treeid=@treeid", new SqlParameter[] { new SqlParameter("@treeid", treeid) }).Tables[0];
            // The role list ends with a semicolon, so the split has an empty last item; the name
            // != "" check stops rows with an empty name from matching it.
            string[] roles = UserHelper.GetRoles.Split(';');
            string username = UserHelper.GetUserName;
            foreach (DataRow dr in dt.Rows)
            {
                string name = dr["name"].ToString();
                int attribute;
                if ((name == username || Array.IndexOf(roles, name) >= 0) && name != "" && int.TryParse(dr["attribute"].ToString(), out attribute))
                {
                    // A user-name row with attribute 0 and a role row with attribute 1 give level
                    // 1; attributes that are not integers are skipped.
                    level = System.Math.Max(level, attribute);
                }
            }
            HttpRuntime.Cache.Insert(key, level);
        }

        public bool MayWriteTree
        {
            get { return level >= 1; }
        }

        public bool MayDesignTree
        {
            get { return level >= 2; }
        }
    }
}
