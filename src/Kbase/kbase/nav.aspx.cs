/*
 * Writes the whole knowledge base as one JSON array for a client-side tree, with categories and
 * articles that are not deleted merged into a single list.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;

using Newtonsoft.Json;

namespace Kbase.kbase
{
    public class Nav : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Article ids are negated with 0-id so they cannot clash with category ids, and catid
            // becomes their pId. The sort iscat desc puts all categories before all articles, and
            // each group is then ordered by orderid.
            string sql = @"       select * from (
select id, pId, catname as name,  orderid  , 1 as iscat, '' as icon,  'img/open.png' iconOpen,   'img/close.png' iconClose      from kb_cat 
union 
select    0-id, catid as pId, title as name,   orderid, 0 as iscat , 'img/file.png' as icon , '' iconOpen,   '' iconClose  from kb_news where isdeleted=0 
) A
order by iscat desc, orderid asc 
 
  ";


            DataSet ds = DBHelper.Instance.ExeDataSet(sql);
            // Json.NET writes a DataTable as an array of objects keyed by column name.
            string jarr = Newtonsoft.Json.JsonConvert.SerializeObject(ds.Tables[0]);


            Response.Write(jarr);

        }


      


    }
}
