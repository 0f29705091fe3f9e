/*
 * Manages the role table: it adds a role with a name and role type, deletes the ticked roles and
 * rebinds lv_lists after each change. Any postback also clears the cached role data so other
 * readers reload it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.SqlClient;

namespace ServiceDesk.Admin
{
    public class UserRoles : System.Web.UI.Page
    {
        protected System.Web.UI.UpdatePanel pnl1;
        protected System.Web.UI.WebControls.TextBox txt_catname;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
        protected System.Web.UI.WebControls.TextBox txt_roletype;
        protected System.Web.UI.WebControls.Button btn_save;
        protected System.Web.UI.UpdatePanel pnl2;
        protected System.Web.UI.WebControls.Button btn_del;
        protected System.Web.UI.WebControls.ListView lv_lists;
        protected System.Web.UI.WebControls.SqlDataSource sds;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (this.Page.IsPostBack)
            {
                ScriptManager.RegisterStartupScript(this.Page, typeof(Page), "re_render", " chkAll(); reRender(); ", true);
                // Removed on every postback before the click handler runs, so the cache is dropped
                // even when the action then changes nothing.
                Cache.Remove("role");

             
            }

        }
        protected void btn_save_Click(object sender, EventArgs e)
        {

            string catname = txt_catname.Text;
            string roletype =txt_roletype.Text ;


            SqlParameter[] parameters ={
                        new SqlParameter("@catname",catname),
                        new SqlParameter("@roletype",roletype)
                                      };



            // The role name from txt_catname goes into rolename through @catname, and both values
            // are bound as parameters.
            string sql = " insert into users_roles (rolename,roletype) values(@catname,@roletype); ";

            DBHelper.Instance.ExeNonquery(sql, parameters);
            txt_catname.Text = "";
            lv_lists.DataBind();
        }

        protected void btn_del_Click(object sender, EventArgs e)
        {

            // Only integer tokens are kept, so "2,,9" becomes "2,9", and nothing is deleted when
            // none are left.
            string ids = string.Join(",", (Request["hf_ids"] ?? "").Split(',')
                .Select(s => s.Trim())
                .Where(s => { int n; return int.TryParse(s, out n); }));


            string sql = " delete from users_roles where id in (" + ids + ") ";

            if (ids != "")
            {
                DBHelper.Instance.ExeNonquery(sql);
            }
            lv_lists.DataBind();


        }
    }
}
