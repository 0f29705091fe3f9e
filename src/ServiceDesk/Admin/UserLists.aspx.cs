/*
 * Searchable, paged list of users with a department filter and bulk delete. The rows come from
 * SqlDataSource1. This code binds the department choices once, reruns client scripts after partial
 * postbacks, deletes the ticked users and shows the row count.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace ServiceDesk.Admin
{
    public class UserLists : System.Web.UI.Page
    {
        protected System.Web.UI.UpdatePanel pn1;
        protected System.Web.UI.WebControls.TextBox txt_id;
        protected System.Web.UI.WebControls.TextBox txt_username;
        protected System.Web.UI.WebControls.TextBox txt_tel;
        protected System.Web.UI.WebControls.TextBox txt_email;
        protected System.Web.UI.WebControls.DropDownList ddl_dept;
        protected System.Web.UI.WebControls.LinkButton lb_search;
        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected System.Web.UI.WebControls.Button btn_del;
        protected System.Web.UI.WebControls.Label lbl_total;
        protected System.Web.UI.WebControls.ListView lv_lists;
        protected System.Web.UI.WebControls.DataPager DataPager1;
        protected System.Web.UI.WebControls.SqlDataSource SqlDataSource1;

        protected void Page_Load(object sender, EventArgs e)
        {

            if (!this.Page.IsPostBack)
            {
                UsersHelper.BindDept(this.ddl_dept, true);

            }

            if (this.Page.IsPostBack)
            {
                // Runs after every postback so chkAll, reRender and fixPop run again on the
                // refreshed markup.
                ScriptManager.RegisterStartupScript(this.Page, typeof(Page), "re_render", " chkAll(); reRender(); fixPop();", true);

            }

        }
        protected void btn_del_Click(object sender, EventArgs e)
        {
            // Only integer tokens of hf_ids survive, so "12, 15" deletes users 12 and 15. An empty
            // list skips the delete but still rebinds.
            string ids = string.Join(",", (Request["hf_ids"] ?? "").Split(',')
                .Select(s => s.Trim())
                .Where(s => { int n; return int.TryParse(s, out n); }));

            string sql = " delete from users_users where uid in (" + ids + ") ";

            if (ids != "")
            {
                DBHelper.Instance.ExeNonquery(sql);
            }


            lv_lists.DataBind();


        }

        protected void SqlDataSource1_Selected(object sender, SqlDataSourceStatusEventArgs e)
        {

             // Set each time the data source selects, so it always reflects the current filter.
             this.lbl_total.Text = e.AffectedRows.ToString();
        }
    }
}
