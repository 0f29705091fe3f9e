/*
 * Moves the users listed, comma-separated, in the uids query string into the department picked in
 * ddl_dept with one parameterized update.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Data.SqlClient;

using System.Web.UI.WebControls;

namespace Dotnet.Admin
{
    public class User_MoveDept : AdmBase
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.DropDownList ddl_dept;
        protected System.Web.UI.WebControls.Button Button1;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                // The list is bound only on the first request so the user's pick survives the
                // postback.
                UsersHelper.BindDept(this.ddl_dept,false);
            }

           

        }

        protected void update_Click(object sender, EventArgs e)
        {

            if (!string.IsNullOrEmpty(Request.QueryString["uids"]))
            {
                // Only tokens that parse as integers are kept, so "3, x,5" becomes "3,5". When
                // none survive, ids is empty and no update runs, but the result message is still
                // shown.
                string ids = string.Join(",", Request.QueryString["uids"].Split(',')
                    .Select(s => s.Trim())
                    .Where(s => { int n; return int.TryParse(s, out n); }));
                string sql = "  update users_users set    department=@department   where uid in (" + ids + ");";
                SqlParameter[] parameters = { new SqlParameter("@department", this.ddl_dept.SelectedItem.Value) };
                if (ids != "")
                {
                    DBHelper.Instance.ExeNonquery(sql, parameters);
                }
                Helper.Result(this, "操作成功");
            }
        }
    }
}
