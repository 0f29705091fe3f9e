/*
 * Admin pages and static helpers for a web back office. One page assigns roles to a single user or
 * to a comma-separated batch of users. Another copies directory accounts into users_users and
 * rebuilds the department list. The remaining helpers format dates, check a trial period and
 * maintain the kb_cat category tree. The pages read query-string values in Page_Load into fields
 * that their click handlers use later in the same request, which works because Page_Load runs
 * before postback events; kb_cat rows link by pid and store a dotted path of ids that InsertPage
 * writes and DelPage matches to remove whole subtrees.
 */
using System;
using System.Collections.Generic;
namespace Dotnet.Admin {
    using System;
    using System.Web;
    using System.Collections.Generic;
    using System.Linq;
    using System.IO;

    /// <summary>
    /// Edits role membership in two modes chosen by the query string: id selects one user whose
    /// roles are replaced as a whole, and uids selects a comma-separated batch whose roles are
    /// added to or reset.
    /// </summary>
    public class Users_SetRight : AdmBase {
        /// <summary>
        /// Filled from the id query value and left at 0 when that value is absent; every branch
        /// tests uid &gt; 0 to choose single-user mode.
        /// </summary>
        private int uid = 0;
        /// <summary>
        /// Comma-separated user ids from the uids query value, where empty means no batch mode;
        /// entries go to SQL as string parameters without being parsed.
        /// </summary>
        private string uids = "";
        
        
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.Label lbl_username;
        protected global::Dotnetcms.Controls.xMover ctlRoles;
        protected System.Web.UI.WebControls.Button Button1;
        protected System.Web.UI.WebControls.Button reset;
        /// <summary>
        /// Runs on every request, postbacks included, so uid and uids are refilled before
        /// Button1_Click or reset_Click read them, since the page instance does not keep them
        /// between requests.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e) {
            if (!string.IsNullOrEmpty(Request.QueryString["id"])) {
                // int.Parse throws on a non-numeric id, so id=abc fails the request instead of
                // falling back to 0.
                uid = int.Parse(Request.QueryString["id"]);
            }
            if (!string.IsNullOrEmpty(Request.QueryString["uids"])) {
                uids = Request.QueryString["uids"];
            }
            if (!Page.IsPostBack) {
                System.Data.DataTable dt = UsersHelper.GetAllRoles();
                System.Collections.ArrayList ar = new System.Collections.ArrayList();
                // ar starts with every role name; roles the user already holds are removed below,
                // so the left list offers only roles not yet assigned.
                foreach (System.Data.DataRow dr in dt.Rows) {
                    ar.Add(dr["rolename"].ToString());
                }
                if (uid > 0) {
                    lbl_username.Text = UsersHelper.GetUserInfoById(uid).Rows[0]["displayname"].ToString();
                    reset.Visible = false;
                    // The role string is ';'-separated, so "admin;editor;" splits into admin,
                    // editor and a trailing "", which the empty check below skips.
                    string[] pids = UsersHelper.GetUserRolesString(uid).Split(';');
                    string mycss = "<script>";
                    foreach (string id in pids) {
                        if (id != "") {
                            // Encoding turns the role name into a valid JavaScript string body, so
                            // a quote inside the name cannot end the literal in the generated
                            // script.
                            string jsId = HttpUtility.JavaScriptStringEncode(id);
                            // Addresses the mover's right list box by its client id plus
                            // "_rightlstbox" and adds each held role on the client once the script
                            // runs.
                            mycss += "AddListItem( document.getElementById('" + ctlRoles.ClientID + "_rightlstbox') ,'" + jsId + "', '" + jsId + "');";
                            ar.Remove(id);
                        }
                    }
                    mycss += "</script>";
                    ctlRoles.LeftListDataSource = ar;
                    ctlRoles.RightListDataSource = pids;
                    ctlRoles.DataBind();
                    // Registered as a startup script under the key registerSelected so it runs
                    // after the mover's markup is in the page.
                    Page.RegisterStartupScript("registerSelected", mycss);
                }
                // Batch mode fills only the left list and adds confirmation prompts: updating
                // keeps the users' existing roles, while resetting removes all of them first.
                if (!string.IsNullOrEmpty(uids)) {
                    ctlRoles.LeftListDataSource = ar;
                    ctlRoles.DataBind();
                    Button1.Attributes.Add("onclick", "return confirm('更新角色会保留原有角色');");
                    reset.Attributes.Add("onclick", "return confirm('重置角色会删除原有所有的角色');");
                    reset.Visible = true;
                }
            }
        }
        /// <summary>
        /// Reads the roles in the mover's right list; single-user mode replaces them through
        /// UsersHelper.UpdateUserRoles, while batch mode only adds.
        /// </summary>
        protected void Button1_Click(object sender, EventArgs e) {
            System.Collections.ArrayList ar = new System.Collections.ArrayList();
            foreach (System.Web.UI.WebControls.ListItem item in ctlRoles.RightItems) {
                ar.Add(item.Text);

            }
            string[] roles = (string[])(ar.ToArray(typeof(string)));
            if (uid > 0) {
                UsersHelper.UpdateUserRoles(uid, roles);
                Helper.ResultRefresh(this, "操作成功");
            } else {
                if (uids != "") {
                    string[] ids = uids.Split(',');
                    bool done = false;
                    // Every role is paired with every user id, so 2 roles and 3 ids give 6
                    // statements; each inserts the pair only when it is missing, so existing roles
                    // stay and repeated clicks add nothing.
                    foreach (string rolename in roles) {
                        // This loop variable hides the uid field inside the loop and holds the
                        // string id taken from uids.
                        foreach (string uid in ids) {
                            if (rolename != "" && uid != "") {
                                System.Data.SqlClient.SqlParameter[] parameters = {
                                    new System.Data.SqlClient.SqlParameter("@uid", uid),
                                    new System.Data.SqlClient.SqlParameter("@rolename", rolename)
                                };
                                DBHelper.Instance.ExeNonquery(@" if(not exists(select * from users_usersinroles where uid=@uid and rolename=@rolename ))
                                    begin
                                     insert into users_usersinroles(uid,rolename) values(@uid,@rolename )
                                    end  ; ", parameters, System.Data.CommandType.Text);
                                done = true;
                            }
                        }
                    }
                    // done stays false when no non-empty role and id pair existed, and in that
                    // case no result message is shown.
                    if (done) {
                        Helper.ResultRefresh(this, "操作成功,您可以点击具体用户的角色来查看效果");
                    }

                }
            }
        }

        /// <summary>
        /// Deletes every role of each listed user, then inserts each right-list role for each user,
        /// so the users end up holding exactly the chosen roles.
        /// </summary>
        protected void reset_Click(object sender, EventArgs e) {
            if (uids != "") {
                string[] ids = uids.Split(',');
                // 删除所有角色;
                foreach (string uid in ids) {
                    if (uid != "") {
                        System.Data.SqlClient.SqlParameter[] delParameters = {
                            new System.Data.SqlClient.SqlParameter("@uid", uid)
                        };
                        DBHelper.Instance.ExeNonquery(@" delete from users_usersinroles where uid=@uid ", delParameters, System.Data.CommandType.Text);
                    }
                }

                foreach (System.Web.UI.WebControls.ListItem item in ctlRoles.RightItems) {
                    if (item.Text != "") {
                        foreach (string uid in ids) {
                            if (uid != "") {
                                System.Data.SqlClient.SqlParameter[] parameters = {
                                    new System.Data.SqlClient.SqlParameter("@uid", uid),
                                    new System.Data.SqlClient.SqlParameter("@rolename", item.Text)
                                };
                                // The delete above has just emptied these users' rows, so there is
                                // no existence check; an id listed twice in uids gets each role
                                // inserted twice.
                                DBHelper.Instance.ExeNonquery("  insert into users_usersinroles(uid,rolename) values(@uid,@rolename );   ", parameters, System.Data.CommandType.Text);
                            }
                        }
                    }
                }
                Helper.ResultRefresh(this, "操作成功,您可以点击具体用户的角色来查看效果");
            }

        }

    }

}
namespace oa.admin {
    using System.Collections;
    using System.Data;
    using System.Data.SqlClient;
    using System;
    using System.Collections.Generic;
    using System.Web.UI;
    using System.Linq;
    using System.IO;


    /// <summary>
    /// Copies directory accounts into users_users, optionally removes local users missing from the
    /// directory, and rebuilds the department table.
    /// </summary>
    public class UserTb_ad : System.Web.UI.Page {
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.Label lbl_result;
        protected void Page_Load(object sender, EventArgs e) {
            // from=exe runs the sync on page load without a click and reports success on the label
            // afterwards.
            if(Request.QueryString["from"]=="exe")
            {
           Do();
           lbl_result.Text = "操作成功";
            }
           
        }

        protected void tb_user_Click(object sender, EventArgs e) {
            Do();
        }
        /// <summary>
        /// Filled by Do with each directory username and read by DeleteDepartedUsers; as an
        /// instance field it starts empty on every request, so Do must run before the delete.
        /// </summary>
        private ArrayList syncedUsernames = new ArrayList();
        public void Do() {


            // 获取 所有账号
            List<ADUserInfo> list = ADHelper.SearchAdUsers("");
          
            // One connection and one command are reused for every account; CommandTimeout is in
            // seconds, so each statement may run for up to 15 minutes.
            SqlConnection conn = new SqlConnection(Helper.GetCon());
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = conn;
          
            cmd.CommandTimeout = 900;
            conn.Open();

            foreach (ADUserInfo item in list) {

                syncedUsernames.Add(item.Username);

                // Upsert keyed on username: inserts when no row has that username, otherwise
                // overwrites every listed field with the directory values.
                cmd.CommandText =
 @"

                if(not exists( select * from users_users where username=@username ))
                begin  
                   INSERT INTO users_users(username,city,office,tel,fax,email,title,department,company,displayname,mobile)
                   values(@username,@city,@office,@tel,@fax,@email,@title,@department,@company,@displayname,@mobile) 
                end
 
                else
                begin
                  update users_users set city=@city,office=@office,tel=@tel,fax=@fax,email=@email,title=@title,department=@department,company=@company,displayname=@displayname,mobile=@mobile where username=@username
                end
  
               ";
                cmd.Parameters.AddWithValue("@username", item.Username);
                cmd.Parameters.AddWithValue("@city", item.City);
                cmd.Parameters.AddWithValue("@office", item.Office);
                cmd.Parameters.AddWithValue("@tel", item.Tel);
                cmd.Parameters.AddWithValue("@fax", item.Fax);
                cmd.Parameters.AddWithValue("@email", item.Email);
                cmd.Parameters.AddWithValue("@title", item.Title);
                cmd.Parameters.AddWithValue("@department", item.Department);
                cmd.Parameters.AddWithValue("@company", item.Company);
                cmd.Parameters.AddWithValue("@displayname", item.DisplayName);
                cmd.Parameters.AddWithValue("@mobile", item.Mobile);

                cmd.ExecuteNonQuery();
                // The command is reused, so without clearing, the next AddWithValue would add a
                // second @username and the statement would fail.
                cmd.Parameters.Clear();
            }
            conn.Close();

            // Deletion needs del=1 and runs after the loop, so the synced list is complete when
            // compared.
            if (Request.QueryString["del"] == "1") {
                DeleteDepartedUsers();
            }
            // Departments are rebuilt after the user rows so the list reflects the new Department
            // values.
            ExeDept();

        }

        public void ExeDept() {
            // Truncates, then refills with distinct non-empty departments; Department!='' also
            // skips NULL, because a comparison with NULL is never true.
            string exe = @"
            truncate table users_dept
            insert into users_dept(catname)
            select distinct Department from users_users where  Department!='' 
            ";
            DBHelper.Instance.ExeNonquery(exe);
            // Removing both cache entries makes later readers rebuild them from the new users_dept
            // rows.
            Cache.Remove("deptstring");

            Cache.Remove("dept");
        }

        /// <summary>
        /// 删除离职员工，在AD中去掉的
        /// </summary>
        public void DeleteDepartedUsers() {
            DataSet ds = DBHelper.Instance.ExeDataSet(" select username from users_users ");
            ArrayList ar = new ArrayList();
            foreach (DataRow dr in ds.Tables[0].Rows) {
                ar.Add(dr["username"].ToString());
            }
           string[] users = (string[])(ar.ToArray(typeof(string)));
           string[] synced = (string[])(syncedUsernames.ToArray(typeof(string)));
           // Stored usernames minus synced ones; Except also drops duplicates and compares
           // exactly, letter case included. If the directory search returned no accounts, every
           // stored user is deleted.
           var list = users.Except(synced);
           foreach (string item in list) {
                SqlParameter[] parameters = {
                    new SqlParameter("@username", item)
                };
                DBHelper.Instance.ExeNonquery(" delete from users_users where username=@username ", parameters, CommandType.Text);
            }
        }

    }

}
public class ConstVar {
    public ConstVar() {
    }
    
    /// <summary>
    /// A role name followed by ';', the separator Users_SetRight splits role strings on; as a
    /// public static field, a change affects the whole application.
    /// </summary>
    public static string Edit = "administrators;";
}
public class CopyRight {

    /// <summary>
    /// Does nothing when the lowercased request host contains the fixed domain or "localhost" as a
    /// substring; otherwise it measures the trial from the creation time of the bin folder one
    /// level above the request path.
    /// </summary>
    public static void Check(System.Web.UI.Page page) {
        string href = System.Web.HttpContext.Current.Request.Url.Host.ToLower();
        if (href.Contains("dotnetcms.org") || href.Contains("localhost")) {

        } else {

            System.DateTime t = System.IO.Directory.GetCreationTime(System.Web.HttpContext.Current.Server.MapPath("../bin"));
       
          // Creation time plus 60 days is compared to now: a folder created 61 days ago is past
          // the limit and triggers Helper.Result with the expiry message, while one created 59
          // days ago is not.
          if (t.AddDays(60) < System.DateTime.Now) {
                Helper.Result(page, "试用版60天已经到期，如需继续使用，请访问官网, http://www.dotnetcms.org ");
            }
        }
    }
}
public class DtHelper {

    /// <summary>
    /// DayOfWeek numbers Sunday as 0, so the array starts with Sunday, and a Wednesday gives index
    /// 3 and "周三".
    /// </summary>
    public static string Week(DateTime dt) {

        string[] weeks = new string[] { "周日", "周一", "周二", "周三", "周四", "周五", "周六" };

        string strdt = weeks[Convert.ToInt32(dt.DayOfWeek)];

        return strdt;

    }

    public static string GetDay() {
        return DateTime.Now.ToString("yyyy-MM-dd");
    }
    /// <summary>
    /// Formats through the value's string form: an empty string, which DBNull also gives, or text
    /// starting with 1900 returns "", treating such dates as no date. A null argument throws on
    /// ToString, and text DateTime.Parse cannot read throws as well.
    /// </summary>
    public static string GetDay(object dt) {
        string newdt = dt.ToString();
        if (newdt == "" || newdt.StartsWith("1900")) {
            return "";
        }
        return DateTime.Parse(newdt).ToString("yyyy-MM-dd");
    }

    /// <summary>
    /// Same empty and 1900 rules as GetDay, but the output drops the year.
    /// </summary>
    public static string GetShortDay(object dt) {
        string newdt = dt.ToString();
        if (newdt == "" || newdt.StartsWith("1900")) {
            return "";
        }
        return DateTime.Parse(newdt).ToString("MM-dd");
    }


    public static string GetDayTime(object dt) {
        string newdt = dt.ToString();
        if (newdt == "" || newdt.StartsWith("1900")) return "";
        return DateTime.Parse(newdt).ToString("yyyy-MM-dd HH:mm");
    }

    /// <summary>
    /// HH is the 24-hour clock, so an afternoon time prints as 13:05, not 01:05.
    /// </summary>
    public static string GetTime(object dt) {
        string newdt = dt.ToString();
        if (newdt == "" || newdt.StartsWith("1900")) return "";
        return DateTime.Parse(newdt).ToString("HH:mm");
    }
}
/// <summary>
/// A node built with the parameterless constructor keeps the placeholder title ("no child pages"),
/// id "-1" and spread true, and children stays null until assigned.
/// </summary>
public class LayTreeItem {

    public string title ="暂无子页面";
    public string id = "-1";
    public string field = "";
    public bool spread = true;
    public LayTreeItem[] children = null;

    public LayTreeItem(string _title, string _id, bool _spread) {
        title = _title;
        id = _id;
        spread = _spread;

    }

    public LayTreeItem() {

    }

}
public class PageTreeHelper {

    /// <summary>
    /// c用于排序  选取表中的字段
    /// </summary>
    public static System.Data.DataTable GetTreeDataOrder() {
        string sql = @"  select  *  from kb_cat  order by orderid asc , id asc   ";
        System.Data.DataTable dt = DBHelper.Instance.ExeDataSet(sql).Tables[0];
        // Copies only the column schema; rows are then imported from the pid=0 roots, each
        // followed depth-first by its descendants. Rows whose parent chain never reaches pid 0 are
        // left out.
        System.Data.DataTable newdt = new System.Data.DataTable();

        foreach (System.Data.DataColumn dc in dt.Columns) {
            newdt.Columns.Add(dc.ColumnName, dc.DataType);
        }
        System.Data.DataRow[] rr = dt.Select("pid=0");
        foreach (System.Data.DataRow item in rr) {
            newdt.ImportRow(item);
            GetChild(item, dt, newdt);
        }

        return newdt;
    }

    /// <summary>
    /// Imports each direct child of odr and then that child's subtree, so a parent always precedes
    /// its descendants; the pid links must form a tree, because a row that is its own ancestor
    /// never stops recursing.
    /// </summary>
    private static void GetChild(System.Data.DataRow odr, System.Data.DataTable dt, System.Data.DataTable ndt) {
        System.Data.DataRow[] rr = dt.Select("pid=" + odr["id"]);
        foreach (System.Data.DataRow item in rr) {
            ndt.ImportRow(item);
            GetChild(item, dt, ndt);
        }
    }


    public static System.Data.DataTable GetPageTreeDataTable() {
        // Renames columns to foldername and parentid, the names the tree and drop-down builders
        // select on.
        string sql = @"  select id, catname as foldername, pid as parentid  from kb_cat  order by orderid asc  ";
        System.Data.DataTable dt = DBHelper.Instance.ExeDataSet(sql).Tables[0];
        return dt;
    }

    public static void CreateTreeViewRecursive(System.Web.UI.WebControls.TreeView tv, System.Data.DataTable dataSource, int parentid, string url) {
        CreateTreeViewRecursive(tv.Nodes, dataSource, parentid, url);
    }

    /// <summary>
    /// Adds one node per row whose parentid matches, links it to url?treeid={id}, and recurses with
    /// that id for its children; a call with 0 builds all roots. The table must also have a types
    /// column, which is read for every row.
    /// </summary>
    private static void CreateTreeViewRecursive(System.Web.UI.WebControls.TreeNodeCollection nodes, System.Data.DataTable dataSource, int parentid, string url) {
        string expr = string.Format("parentid={0}", parentid);
        System.Data.DataRow[] rows = dataSource.Select(expr);
        foreach (System.Data.DataRow row in rows) {
            string types = row["types"].ToString();

            System.Web.UI.WebControls.TreeNode node = new System.Web.UI.WebControls.TreeNode();
            node.Text = row["foldername"].ToString();
            node.Value = row["id"].ToString();

            node.NavigateUrl = url + "?treeid=" + row["id"].ToString();
            nodes.Add(node);
            CreateTreeViewRecursive(node.ChildNodes, dataSource, int.Parse(node.Value), url);
        }
    }

    /// <summary>
    /// 创建下拉级联菜单
    /// </summary>
    public static void CreateLevelDropDown(System.Web.UI.WebControls.DropDownList ddlst, System.Data.DataTable dt) {
        System.Collections.ArrayList items = new System.Collections.ArrayList();
        System.Data.DataRow[] rows = dt.Select("parentid=0");
        foreach (System.Data.DataRow row in rows) {
            CreateLevelDropDownAssistant(dt, ref items, row, string.Empty);
        }
        System.Web.UI.WebControls.ListItem[] li = new System.Web.UI.WebControls.ListItem[items.Count];
        items.CopyTo(li);
        ddlst.Items.AddRange(li);
    }

    /// <summary>
    /// Adds the row with its prefix, then deletes it from dt so later Selects skip it, which
    /// changes the caller's table. Children get the parent prefix with ├→│ and └→├, plus ├, or └
    /// for the last child: a root's children get "├" and "└", and a child of "├" gets "│├" or "│└".
    /// </summary>
    public static void CreateLevelDropDownAssistant(System.Data.DataTable dt, ref System.Collections.ArrayList items, System.Data.DataRow parentRow, string curHeader) {
        System.Web.UI.WebControls.ListItem item = new System.Web.UI.WebControls.ListItem(curHeader + parentRow["foldername"].ToString(), parentRow["id"].ToString());
        items.Add(item);
        parentRow.Delete();
        System.Data.DataRow[] rows = dt.Select("parentid='" + item.Value + "'");
        for (int i = 0; i < rows.Length - 1; i++) {
            CreateLevelDropDownAssistant(dt, ref items, rows[i], curHeader.Replace("├", "│").Replace("└", "├") + "├");
        }
        if (rows.Length > 0)
            CreateLevelDropDownAssistant(dt, ref items, rows[rows.Length - 1], curHeader.Replace("├", "│").Replace("└", "├") + "└");
    }



    /// <summary>
    /// Counts only direct children, the v_folder rows whose parentid equals pid.
    /// </summary>
    public static int GetPageChildCount(int pid) {
        string sql = " select count(*) from v_folder where parentid=" + pid;
        return int.Parse(DBHelper.Instance.ExeScalar(sql).ToString());
    }

    /// <summary>
    /// Deletes the row and its whole subtree: with path .15., the pattern .15.% matches .15. and
    /// .15.22., while the trailing dot keeps .150. from matching.
    /// </summary>
    public static void DelPage(int id) {
        DBHelper.Instance.ExeNonquery(@"
declare @path nvarchar(500) 
select @path=path from kb_cat where id=" + id + @";
 delete from kb_cat  where path like @path+'%'  ");
    }

    /// <summary>
    /// A null name is stored as an empty string.
    /// </summary>
    public static void UpdateFoldername(string foldername, int treeid) {
        System.Data.SqlClient.SqlParameter[] parameters = {
                                            new System.Data.SqlClient.SqlParameter("@catname", foldername ?? ""),
                                            new System.Data.SqlClient.SqlParameter("@id", treeid)
                                        };
        DBHelper.Instance.ExeNonquery("update  kb_cat set   catname=@catname where id=@id", parameters, System.Data.CommandType.Text);
    }

    public static object InsertPage(int parentId, string foldername) {
        // With no siblings, MAX gives NULL, whose string form is empty, so strorder becomes "1"
        // and the order is 2; with a maximum of 3 the order is 4.
        string cmdstr = " select MAX(orderid) from kb_cat where pid=" + parentId;
        string strorder = (DBHelper.Instance.ExeScalar(cmdstr) + "");
        if (strorder == "") {
            strorder = "1";
        }

        float order = float.Parse(strorder.ToString()) + 1;

        cmdstr = @" insert into kb_cat(catname,pid,orderid)
                              values(@pagename, @parentid, @orderid ) 
                           select scope_identity();
                        ";
        System.Data.SqlClient.SqlParameter[] parameters = {
                                            new System.Data.SqlClient.SqlParameter("@pagename", foldername ),
                                            new System.Data.SqlClient.SqlParameter("@parentId", parentId),
                                            new System.Data.SqlClient.SqlParameter("@orderid", order)
                                        };

        object result = DBHelper.Instance.ExeScalar(cmdstr, parameters);
        // The path needs the new id, so it is written after the insert: root 15 gets .15., and
        // child 22 gets its parent's path plus 22., giving .15.22., the layout DelPage matches.
        if (parentId == 0) {
            // 计算 路径
            DBHelper.Instance.ExeNonquery(" update kb_cat set path='." + result + "." + @"' where id=" + result);
        } else {
            DBHelper.Instance.ExeNonquery(@" declare @path nvarchar(200)  select @path=path from kb_cat where id=" + parentId + @" ; update kb_cat set path=@path+'" + result + @".' where id=" + result);
        }

        return result;
    }

    public static object UpdatePage(int id, int parentId, string foldername, string pageurl, int orderid, string types, string note) {
        if (string.IsNullOrEmpty(types))
            types = "pages";
        if (pageurl == "")
            pageurl = foldername;
        string sql = "sp_movepage";

        System.Data.SqlClient.SqlParameter cataPath = new System.Data.SqlClient.SqlParameter("@CataPath",
            System.Data.SqlDbType.NVarChar, 200);
        cataPath.Direction = System.Data.ParameterDirection.Output;
        System.Data.SqlClient.SqlParameter[] parameters = {
                                            new System.Data.SqlClient.SqlParameter("@ParentID", parentId) ,
                                           new System.Data.SqlClient.SqlParameter("@id", id),
                                           new System.Data.SqlClient.SqlParameter("@orderid", orderid),
        new System.Data.SqlClient.SqlParameter("@note", note),
        new System.Data.SqlClient.SqlParameter("@types", types),
        new System.Data.SqlClient.SqlParameter("@foldername", foldername),
        new System.Data.SqlClient.SqlParameter("@pageurl", pageurl),
        cataPath

                                        };
        DBHelper.Instance.ExeNonquery(sql,parameters, System.Data.CommandType.StoredProcedure);
         System.Web.HttpContext.Current.Cache.Remove("folercat");
        return cataPath.Value;
    }
}
