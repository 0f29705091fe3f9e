/*
 * Manages the department table: it adds a department with a sort number, deletes the ticked ones
 * and saves edited sort numbers for every row. Each action writes to users_dept and then rebinds
 * lv_lists through its SqlDataSource, so the list shows the new state.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.SqlClient;

namespace ServiceDesk.Admin
{
    public class UserDept : System.Web.UI.Page
    {
        protected System.Web.UI.UpdatePanel pnl1;
        protected System.Web.UI.WebControls.TextBox txt_catname;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
        protected System.Web.UI.WebControls.TextBox txt_orderid;
        protected System.Web.UI.WebControls.Button btn_save;
        protected System.Web.UI.UpdatePanel pnl2;
        protected System.Web.UI.WebControls.Button btn_del;
        protected System.Web.UI.WebControls.LinkButton lb_update_order;
        protected System.Web.UI.WebControls.ListView lv_lists;
        protected System.Web.UI.WebControls.SqlDataSource sds;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (this.Page.IsPostBack)
            {
                // Partial postbacks replace the panel markup, so chkAll and reRender are run again
                // in the browser after each one.
                ScriptManager.RegisterStartupScript(this.Page, typeof(Page), "re_render", " chkAll(); reRender(); ", true);

            }

        }

        protected void btn_save_Click(object sender, EventArgs e)
        {

            string catname = txt_catname.Text;
            string orderid = txt_orderid.Text ;


            SqlParameter[] parameters ={
                        new SqlParameter("@catname",catname),
                        new SqlParameter("@orderid",orderid)
                                      };



            string sql = " insert into users_dept (catname,orderid) values(@catname,@orderid); ";

            DBHelper.Instance.ExeNonquery(sql, parameters);
            // Only the name box is cleared, so the sort number stays for the next entry.
            txt_catname.Text = "";
            lv_lists.DataBind();
        }

        protected void btn_del_Click(object sender, EventArgs e)
        {

            // hf_ids can come from any request collection, and only integer tokens are kept, so
            // "7,8,abc" becomes "7,8". An empty result skips the delete.
            string ids = string.Join(",", (Request["hf_ids"] ?? "").Split(',')
                .Select(s => s.Trim())
                .Where(s => { int n; return int.TryParse(s, out n); }));


            string sql = " delete from users_dept where id in (" + ids + ") ";

            if (ids != "")
            {
                DBHelper.Instance.ExeNonquery(sql);
            }
            lv_lists.DataBind();


        }
        protected void lb_update_order_Click(object sender, EventArgs e)
        {
            string sql = "" ;
            string id = "";
            string num = "";
            // Builds one batch of updates from every data row and skips rows whose hidden id or
            // sort text is not an integer. For example, id 4 with sort text 2 adds "update
            // users_dept set orderid=2 where id=4; ".
            foreach (ListViewItem row in lv_lists.Items)
            {
                if (row.ItemType == ListViewItemType.DataItem)
                {

                              id = (row.FindControl("hf_id") as HiddenField).Value;
                              num = (row.FindControl("txt_orderid") as TextBox).Text;
                              int idValue, numValue;
                              if (int.TryParse(id, out idValue) && int.TryParse(num, out numValue))
                              {
                                  sql = sql + "  update users_dept set orderid=" + numValue + " where id=" + idValue + "; ";
                              }

                }

            }

            // Nothing is run or rebound when no row was valid.
            if (sql !="" )
            {

                DBHelper.Instance.ExeNonquery(sql);
                lv_lists.DataBind();



            }

        }
    }
}
