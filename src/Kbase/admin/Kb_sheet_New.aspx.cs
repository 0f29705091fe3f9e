/*
 * Sheet item page. No id shows the add panel and config_new; a positive id shows the edit panel
 * and config_edit, with title and category loaded from kb_news.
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
    public partial class Kb_sheet_New : System.Web.UI.Page
    {
        public string id = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            id = Request.QueryString["id"];
            if (!string.IsNullOrEmpty(id))
            {
                // A non-numeric id throws in int.Parse; zero or less returns with nothing shown.
                if (int.Parse(id) <= 0)
                {
                    return;
                }
            }
            if (!this.Page.IsPostBack)
            {

                DataTable ds = PageTreeHelper.GetPageTreeDataTable();
                PageTreeHelper.CreateLevelDropDown(ddl_cat2, ds);
            }
            if (string.IsNullOrEmpty(id))
            {
                pnl_add.Visible = true;
                config_new.Visible = true;


            }
            else
            {

                pnl_edit.Visible = true;
                config_edit.Visible = true;

                // Only title and catid are read, and the category id goes to txt_selcatid as text
                // rather than selecting an entry in ddl_cat2.
                DataSet ds = DBHelper.Instance.ExeDataSet(" select title, catid from kb_news where id=" + id);
                DataRow dr = ds.Tables[0].Rows[0];
                catname.Value = dr["title"].ToString();
          
                txt_selcatid.Text = dr["catid"].ToString();
            }
        }
    }
}
