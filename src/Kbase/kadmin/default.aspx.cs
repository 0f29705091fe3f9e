/*
 * Lists the top-level knowledge-base trees the current user may write to. Bind reads undeleted
 * kb_cat rows with pid=0, joined to kb_cat1 for their name. It keeps only rows that pass
 * PageSecurity and binds them to ListView1, on the first request only.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

namespace Kbase.kadmin
{
    public partial class _default : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                Bind();
            }
        }

        public void Bind()
        {
            string sql = @" select  intro,istop,kb_cat.id,catname, kb_cat.orderid,name from kb_cat inner join kb_cat1 on kb_cat1.id=kb_cat.catid where   isdel=0 and pid=0 order by kb_cat.orderid asc  ";

            DataSet ds = DBHelper.Instance.ExeDataSet(sql);
            // Clone copies the schema without rows, so ImportRow can add just the permitted ones.
            DataTable newdt = ds.Tables[0].Clone();
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                int id = int.Parse(dr["id"].ToString());
                // A top-level row is its own root, so its id is passed as the root id, with one
                // PageSecurity check per row.
                PageSecurity sec = new PageSecurity(id);
                if (sec.MayWriteTree)
                {
                    newdt.ImportRow(dr);
                }
            }
            ListView1.DataSource = newdt;
            ListView1.DataBind();


        }

        protected void ListView1_SelectedIndexChanging(object sender, ListViewSelectEventArgs e)
        {

        }

        protected void ListView1_PagePropertiesChanging(object sender, PagePropertiesChangingEventArgs e)
        {
        }
    }
}
