/*
 * Sibling category ordering page. With action=order it rewrites kb_cat orderid from the posted
 * uids list, clears the cached "treecat" tree in Cache and Session, and ends the response.
 * Otherwise it lists the categories that share treeid's parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using DNHelper;

namespace edoc.admin
{
    public partial class folder_op_order : System.Web.UI.Page
    {
        public string treeid = "0";
        protected void Page_Load(object sender, EventArgs e)
        {
            

            if (Request["action"] == "order")
            {


                var uids = Request["uids"];

                string[] uidsarr = uids.Split(',');
                int id = 0;
                string sql = "";
                // Accepted ids get orderids 0, 1, 2 and so on in list order; blanks and
                // non-integers are skipped without using a position. A missing uids throws at
                // Split.
                foreach (string kid in uidsarr)
                {
                    int catid;
                    if (kid != "" && int.TryParse(kid, out catid))
                    {

                        sql = sql + " update kb_cat set orderid=" + id + " where id=" + catid + " ;  ";
                        id = id + 1;

                    }
                }
                HttpContext.Current.Cache.Remove("treecat");
                Session["treecat"] = null;
                DBHelper.Instance.ExeNonquery(sql);
                // Ends the response so the page markup is not rendered after the update.
                Response.End();
            }
            else
            {
                if (!string.IsNullOrEmpty(Request.QueryString["treeid"]))
                {
                    int tid;
                    // treeid stays "0" unless the value parses as an integer.
                    if (int.TryParse(Request.QueryString["treeid"], out tid))
                    {
                        treeid = tid.ToString();
                    }
                }


                if (!this.Page.IsPostBack)
                {
                    Bind();

                }

            }


        }

        public void Bind()
        {

            // The subquery finds treeid's parent, so treeid 5 with pid 2 lists every category with
            // pid 2, including 5 itself, by orderid.
            string strsql = " select id,catname pagename, pid parentid,orderid from kb_cat where pid in (select pid from kb_cat where id=" + treeid + ") order by orderid asc";


            DataSet ds = DBHelper.Instance.ExeDataSet(strsql);

            ListView1.DataSource = ds;
            ListView1.DataBind();
        }


    }
}
