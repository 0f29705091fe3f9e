/*
 * Picker dialog that lists role names (type=group) or usernames (type=user) in BhMover1's left
 * list. It returns the items moved to the right list as a comma-separated string. The search box
 * filters with a substring LIKE, and Add hands the result to the parent window through
 * parent.addValue before closing all layer dialogs.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;

namespace Portal.Portal
{
    public partial class Popup : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                // The left list is cleared before every bind so that new results do not add to the
                // old ones.
                BhMover1.LeftItems.Clear();
                SearchAD(string.Empty, Request.QueryString["type"]);
            }
        }
        protected void Add_Click(object sender, EventArgs e)
        {
            BhMover1.LeftItems.Clear();
            string str = "";
            foreach (ListItem li in BhMover1.RightItems)
            {
                // Every value is followed by a comma, e.g. r1 and r2 give "r1,r2,". An empty right
                // list gives an empty string.
                str += li.Value + ",";
            }
            // JavaScriptStringEncode escapes quotes and backslashes, so the value stays inside the
            // single-quoted script literal.
            string o = "<script>parent.addValue('" + HttpUtility.JavaScriptStringEncode(str) + "');parent.layer.closeAll();</script>";
            Page.RegisterStartupScript("returnvalue", o);
        }
        protected void Search_Click(object sender, EventArgs e)
        {
            BhMover1.LeftItems.Clear();
            SearchAD(this.txtAD.Text, Request.QueryString["type"]);
        }
        private void SearchAD(string searchkey, string type)
        {

            // Both checks compare against exact lowercase values, so any other type leaves the
            // left list empty.
            if (Request.QueryString["type"] == "group")
            {
                DataSet ds;
                if (searchkey == "")
                {
                    ds = DBHelper.Instance.ExeDataSet(" select rolename as name from users_roles order by rolename asc ");
                }
                else
                {
                    // Single quotes are doubled, while % and _ typed in the box still act as LIKE
                    // wildcards.
                    ds = DBHelper.Instance.ExeDataSet(" select rolename as name from users_roles where rolename like '%" + searchkey.Replace("'", "''") + "%' order by rolename asc ");
                }

                this.BhMover1.LeftListDataSource = ds;
                this.BhMover1.LeftListDataValueField = "name";
                this.BhMover1.LeftListDataTextField = "name";
                this.BhMover1.DataBind();
            }
            if (Request.QueryString["type"] == "user")
            {
                DataSet ds;
                if (searchkey == "")
                {
                    ds = DBHelper.Instance.ExeDataSet(" select username as name from users_users order by username asc ");
                }
                else
                {
                    ds = DBHelper.Instance.ExeDataSet(" select username as name from users_users where username like '%" + searchkey.Replace("'", "''") + "%' order by username asc  ");
                }

                this.BhMover1.LeftListDataSource = ds;
                this.BhMover1.LeftListDataValueField = "name";
                this.BhMover1.LeftListDataTextField = "name";
                this.BhMover1.DataBind();
            }

        }

       
    }
}
