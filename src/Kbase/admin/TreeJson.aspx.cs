/*
 * Writes the knowledge-base category tree to the response as nested JSON. Page_Load loads all
 * kb_cat rows plus a synthetic root row with catid -1 and pid 0, and appends each row's roles in
 * brackets to its name. GetTreeJsonByTable then recurses from pid 0, emitting href, link and text
 * for each node, plus a nodes array when the node has children.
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
using System.Xml.Linq;
using System.Text;

namespace Kbase.admin
{
    public class TreeJson : System.Web.UI.Page
    {


        /// <summary>
        /// treesb holds the text of the level being built and treeResult the output so far. Every
        /// recursion level shares both and flushes treesb into treeResult, so the text lands in
        /// document order.
        /// </summary>
        StringBuilder treeResult = new StringBuilder();
        StringBuilder treesb = new StringBuilder();

        /// <summary>
        /// The node whose id matches gets expanded and selected status; -1 is the synthetic root,
        /// so the root starts open.
        /// </summary>
        public int initcatId = -1;

       

        protected void Page_Load(object sender, EventArgs e)
        {
            // The union adds the root row. kb_cat rows with pid -1 hang under it, while kb_cat
            // rows with pid 0 become its siblings. All rows are ordered by orderid, and -999 keeps
            // the root first.
            string sql = " select * from(\r\nselect \r\n-1  as catid, \r\n'@@@@' as foldername , \r\n0 as pid, \r\n-999 as orderid ,\r\n \r\n'0' as path,\r\n'All Roles' as roles\r\nunion\r\nselect  \r\nid as catid, \r\ncatname as foldername,\r\n pid,\r\norderid,\r\n \r\npath,\r\nroles  from kb_cat  where 1=1  $$$$ )  A order by orderid asc   ";
            
            // $$$$ marks a spot for extra conditions and is emptied here; @@@@ becomes the root's
            // display name.
            sql = sql.Replace("$$$$", "");
            sql = sql.Replace("@@@@", "根目录");

            DataSet ds = DBHelper.Instance.ExeDataSet(sql);
            DataSet newDs = ds.Clone();
            //复制数据
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                DataRow newRow = newDs.Tables[0].NewRow();
                newRow["catid"] = row["catid"].ToString();
                // Only the displayed name changes, so a folder Docs with roles Admin shows as
                // Docs【Admin】.
                newRow["foldername"] = row["foldername"].ToString() + "【" + row["roles"] + "】";
                newRow["pid"] = row["pid"].ToString();
                newRow["orderid"] = row["orderid"].ToString();
                newRow["path"] = row["path"].ToString();
                newRow["roles"] = row["roles"].ToString();
                newDs.Tables[0].Rows.Add(newRow);
            }

            

            string treeString = GetTreeJsonByTable(newDs.Tables[0], "catid", "foldername", "pid", "0");

            Response.Write(treeString);


        }


        #region 生成分类树
        /// <summary>
        /// 生成分类树
        /// </summary>

         public string GetTreeJsonByTable(DataTable table, string idCol, string txtCol, string rela, object pId)
        {
            string returnTreeValue = string.Empty;

            // Flushing on entry moves the parent's pending node text and "nodes" key into
            // treeResult before this level writes its own bracket.
            treeResult.Append(treesb.ToString());
            treesb.Clear();

            if (table.Rows.Count > 0)
            {
                treesb.Append("[");
                string filter = string.Empty;

                if (pId.ToString() == "")
                {
                    filter = string.Format("{0} is null", rela);
                }
                else
                {
                    // Children are matched by the text form of the parent id, so pId 5 selects
                    // rows with pid '5'. An empty pId selects rows with a null parent instead.
                    filter = string.Format("{0}='{1}'", rela, pId);
                }

                DataRow[] rows = table.Select(filter);

                if (rows.Length > 0)
                {
                    foreach (DataRow dr in rows)
                    {

                        string str = "";
                        if (dr[idCol].ToString() == initcatId.ToString())
                        {
                             str = "{\"href\":\"#" + dr[idCol]  + "\",\"link\":\"false\", \"text\":\"" + HttpUtility.JavaScriptStringEncode(dr[txtCol].ToString())
                                + "\", \"status\":{\"expanded\": true, \"selected\":true}";
                        }
                        else
                        {
                             str = "{\"href\":\"#" + dr[idCol] + "\",\"link\":\"false\", \"text\":\"" + HttpUtility.JavaScriptStringEncode(dr[txtCol].ToString())
                                + "\"";
                        }
                        
                       
                        

                        treesb.Append(str);

                        // A second select checks whether this node has children. Only then is the
                        // nodes key written and the recursion run, so leaves get no nodes array.
                        if (table.Select(string.Format("{0}='{1}'", rela, dr[idCol])).Length > 0)
                        {
                            treesb.Append(",\"nodes\":");
                            GetTreeJsonByTable(table, idCol, txtCol, rela, dr[idCol]);
                            treeResult.Append(treesb.ToString());
                            treesb.Clear();
                        }
                        treeResult.Append(treesb.ToString());
                        treesb.Clear();
                        treesb.Append("},");
                    }
                    // Each node ends with "}," and the last one is still in treesb, so removing
                    // one character drops the trailing comma. The commas between earlier siblings
                    // were already flushed.
                    treesb = treesb.Remove(treesb.Length - 1, 1);
                }
                treesb.Append("]");
                treeResult.Append(treesb.ToString());
                // Returns all of treeResult, not just this level, so the top-level call returns
                // the whole tree and nested calls' return values are ignored. An empty table
                // yields an empty string, and a level with no matching rows yields [].
                returnTreeValue = treeResult.ToString();
                treesb.Clear();

            }

            return returnTreeValue;


        }
        #endregion

    }
}
