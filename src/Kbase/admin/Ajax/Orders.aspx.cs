/*
 * Two ordering actions share this endpoint. With no t, UpdateOrder renumbers kb_cat rows in the
 * order of the uids list; with t, one kb_news row's orderid is set from the text value.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;

namespace Kbase.admin.ajax
{
    public partial class Orders : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            string t = Request["t"];
            if (string.IsNullOrEmpty(t))
            {
                UpdateOrder();
            }
            else
            {
                string kid = Request["id"];
                string orderid = Server.UrlDecode(Request["text"]);
                SqlParameter[] ps = new SqlParameter[] {
                    new SqlParameter("@orderid", orderid ?? ""),
                    new SqlParameter("@id", kid ?? "")
                };
                DNHelper.DBHelper.Instance.ExeNonquery("update kb_news set orderid=@orderid where id=@id", ps);

            }


        }

        /// <summary>
        /// Positions count only accepted ids: "5,,x,9" gives id 5 orderid 0 and id 9 orderid 1. All
        /// statements go to the database in one batch, and a missing uids throws at Split.
        /// </summary>
        public void UpdateOrder()
        {
            string uids = Request["uids"];
            string[] uidsarr = uids.Split(',');
            int id = 0;
            string sql = "";
            foreach (string _id in uidsarr)
            {
                int kid;
                if (_id != "" && int.TryParse(_id, out kid))
                {

                    sql = sql + " update kb_cat set orderid=" + id + " where id=" + kid + " ;  ";
                    id = id + 1;

                }
            }
            DNHelper.DBHelper.Instance.ExeNonquery(sql);

        }
    }
}
