/*
 * Writes every undeleted kb_cat node under one root as a JSON array ordered by orderid. Each node
 * carries id, pId, name, doctype and two string flags, drag and childOuter, set from whether it is
 * the top node.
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
using Newtonsoft.Json;

namespace Kbase.kadmin
{
    public partial class Nav : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The value is parsed as an integer before it is put into the LIKE pattern.
            int rootid = int.Parse(Request["rootid"]);

            string sql = @"  select  id, pId, catname as name, doctype  from kb_cat "
              + " where  path like '." + rootid.ToString() + ".%'  and isdel=0 "
               + " order by orderid asc ";

            DataSet ds = DBHelper.Instance.ExeDataSet(sql);
            DataTable dt = ds.Tables[0];

            dt.Columns.Add("drag", typeof(string));
            dt.Columns.Add("childOuter", typeof(string));

            foreach (DataRow dr in dt.Rows)
            {
                // DataTable column lookup ignores case, so "pid" finds the pId column. Nodes with
                // pid 0 get "false" for both flags and all others "true", as strings rather than
                // booleans.
                if (dr["pid"].ToString() == "0")
                {
                    dr["drag"] = "false";
                    dr["childOuter"] = "false";
                }
                else
                {
                    dr["drag"] = "true";
                    dr["childOuter"] = "true";
                }
            }

            string json = JsonConvert.SerializeObject(dt);
            Response.Write(json);
        }
    }
}
