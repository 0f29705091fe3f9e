/*
 * Rich-text document editor: no id shows the add panel, and a positive id shows the edit panel
 * with title, HtmlEdit body and category loaded from kb_news.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using DNHelper;

namespace Kbase.admin
{
    public partial class Kb_Doc_New : System.Web.UI.Page
    {
        public string id = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            id = Request.QueryString["id"];
            if (!string.IsNullOrEmpty(id))
            {
                // A non-numeric id makes int.Parse throw; zero or less stops here with neither
                // panel visible.
                if (int.Parse(id) <= 0)
                {
                    return;
                }
            }
            if (!this.Page.IsPostBack)
            {
                DataTable dt = PageTreeHelper.GetPageTreeDataTable();
                PageTreeHelper.CreateLevelDropDown(ddl_cat, dt);
            }

            if (string.IsNullOrEmpty(id))
            {
                pnl_add.Visible = true;
            }
            else
            {
                pnl_edit.Visible = true;

                // The edit branch runs on every request, not only the first load; Rows[0] throws
                // if the id matches no row.
                DataSet ds = DBHelper.Instance.ExeDataSet(" select * from kb_news where id=" + id);
                DataRow row = ds.Tables[0].Rows[0];
                catname.Value = row["title"].ToString();
                contents.Text = row["contents"].ToString();
                // An unlisted category gives a null item, and the resulting exception is
                // swallowed.
                try
                {
                    ddl_cat.Items.FindByValue(row["catid"].ToString()).Selected = true;
                }
                catch
                { };
            }
        }
    }
}
