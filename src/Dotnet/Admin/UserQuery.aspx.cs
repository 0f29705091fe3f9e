/*
 * Lists the role names in a list box and preselects the one given by the name query string. The
 * grid's SqlDataSource runs its own query, and its Selected event writes the row count to
 * lt_number.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;


using System.Web.UI.WebControls;
using System.Data;

namespace Dotnet.Admin
{
    public class UserQuery : AdmBase
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.ListBox lb_lists;
        protected System.Web.UI.WebControls.Literal lt_number;
        protected System.Web.UI.WebControls.GridView GridView1;
        protected System.Web.UI.WebControls.SqlDataSource SqlDataSource1;

        string sql = "";
        string key = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            // Read on every request, but used only on the first one to pick the selected role.
            key = Server.UrlDecode(Request.QueryString["name"]);
            if (!this.Page.IsPostBack)
            {
                InitListBox();

                try
                {
                    int index = 0;
                    // A manual index is kept because SelectedIndex needs the position. The first
                    // item whose value equals key wins, and no match leaves nothing selected.
                    foreach (ListItem item in lb_lists.Items)
                    {
                       
                        if (item.Value == key)
                        {
                            lb_lists.SelectedIndex = index;
                           break;
                        }
                        index++;
                    }
                }
                catch { }
            }
        }
        public void InitListBox()
        {

            sql = " select rolename  as name from users_roles order by  rolename asc  ";

            DataSet ds = DBHelper.Instance.ExeDataSet(sql);

            lb_lists.DataSource = ds;
            lb_lists.DataTextField = "name";
            lb_lists.DataValueField = "name";
            lb_lists.DataBind();
           
        }

        /// <summary>
        /// AffectedRows here is the number of rows the select returned, shown as the result count.
        /// </summary>
        protected void SqlDataSource1_Selected(object sender, SqlDataSourceStatusEventArgs e)
        {
            this.lt_number.Text = e.AffectedRows.ToString();

        }
    }
}
