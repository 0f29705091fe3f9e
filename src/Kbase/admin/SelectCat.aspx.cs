/*
 * Category picker page. The first load fills ddl_parent_cat from the page tree and shows ph_new
 * when t is "new", otherwise ph_update. The button moves the kb_news row named by the id query
 * value into the chosen category.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using DNHelper;

namespace Kbase.admin
{
    public partial class SelectCat : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {

                BindDropdownList();

                if (Request.QueryString["t"]=="new")
                {
                    ph_update.Visible = false;
                    ph_new.Visible = true;


                }
                else
                {
                    ph_update.Visible = true;
                    ph_new.Visible = false;

                }


            }
        }


        protected void BindDropdownList()
        {
            System.Data.DataTable ds = PageTreeHelper.GetPageTreeDataTable();
            PageTreeHelper.CreateLevelDropDown(ddl_parent_cat, ds);
        }

        protected void btn_add_Click(object sender, EventArgs e)
        {
            // Int32.Parse throws on a missing or non-numeric id, and the category value is sent as
            // a parameter.
            string strsql = "update kb_news set catid=@catid where id=" + Int32.Parse(Request.QueryString["id"]);
            DBHelper.Instance.ExeNonquery(strsql, new SqlParameter[] { new SqlParameter("@catid", ddl_parent_cat.SelectedItem.Value) });
            Helper.Result(this, "移动成功");

        }
    }
}
