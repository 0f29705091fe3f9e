/*
 * Builds category trees from the kb_cat table, where each row names its parent in pid and
 * top-level rows have pid 0. Each builder loads the rows once, then recurses by calling
 * DataTable.Select on the parent column. The outputs are a layui tree object, a table reordered
 * depth-first, TreeView nodes, an indented DropDownList, or nested JSON text. Only the JSON
 * builder is an instance method, and it keeps its partial output in two StringBuilder fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using System.Data;
using System.Data.SqlClient;



/// 页面树相关操作 
public class PageTreeHelper1
{
    #region layui 左侧树型菜单
    /// <summary>
    /// 左侧树型菜单
    /// </summary>
    /// <param name="selID">根目录</param>
    /// <param name="data">返回的树</param>
    public static void GetLayData(string selID, ref LayTreeItem data)
    {

        // Picks rows whose path starts with the given id between dots; for example, selID 3
        // matches paths that begin with .3. and so on.
        string sql = "  select  id,pid,catname  from kb_cat where path like '.' + @selID + '.%'  order by orderid asc, id asc   ";
        SqlParameter[] sqlPara = new SqlParameter[]{
                                    new SqlParameter("@selID", selID ?? "")
                                };
        DataTable dt = DBHelper.Instance.ExeDataSet(sql, sqlPara).Tables[0];
        // Precondition: the selected rows must include a pid=0 row, otherwise drs[0] throws; the
        // first such row becomes the root.
        DataRow[] drs = dt.Select("pid=0");

        data = new LayTreeItem();
        data.title = drs[0]["catname"].ToString();
        data.id = drs[0]["id"].ToString();
        // Only the root is marked spread, so the tree starts open one level deep.
        data.spread = true;
        data.children = GetLayChild(drs[0], dt);


    }
    private LayTreeItem temp = new LayTreeItem();

    private static LayTreeItem[] GetLayChild(DataRow odr, DataTable dt)
    {

        // Finds the direct children; recursion goes depth-first and stops at rows that have none.
        DataRow[] drs = dt.Select("pid=" + odr["id"]);
        if (drs.Length <= 0)
        {
            // Leaves get null children rather than an empty array.
            return null;
        }
        else
        {
            LayTreeItem[] trees = new LayTreeItem[drs.Length];
            int okx = 0;
            foreach (DataRow dr in drs)
            {
                LayTreeItem temp = new LayTreeItem();
                temp.title = dr["catname"].ToString();
                temp.id = dr["id"].ToString();
                temp.children = GetLayChild(dr, dt);
                trees[okx] = temp;
                okx++;
            }
            return trees;
        }
    }
    #endregion

    #region dataTree 树型菜单

    /// <summary>
    /// 树型菜单表结构排序
    /// </summary>
    /// <returns></returns>
    public static DataTable GetTreeDataOrder()
    {
        string sql = "  select  *  from kb_cat  order by orderid asc, id asc   ";
        DataTable dt = DBHelper.Instance.ExeDataSet(sql).Tables[0];
        // Copies only the column layout, so rows can be added in tree order instead of query
        // order.
        DataTable ndt = new DataTable();
        foreach (DataColumn dc in dt.Columns)
        {
            ndt.Columns.Add(dc.ColumnName, dc.DataType);
        }

        DataRow[] row = dt.Select("pid=0");
        foreach (DataRow dr in row)
        {
            ndt.ImportRow(dr);
            // Each root is followed at once by all its descendants, depth-first, with siblings in
            // orderid then id order. For example, roots 1 and 2 with a child 3 under 1 give rows
            // 1, 3, 2. Rows whose parent chain never reaches a pid 0 row are left out.
            GetChild(dr, dt, ndt);
        }
        return ndt;
    }

    private static void GetChild(DataRow odr, DataTable dt, DataTable ndt)
    {

        DataRow[] nr = dt.Select("pid=" + odr["id"]);
        foreach (DataRow dr in nr)
        {
            ndt.ImportRow(dr);
            GetChild(dr, dt, ndt);
        }
    }

    #endregion
    #region 树型菜单

    private StringBuilder treeResult = new StringBuilder();
    private StringBuilder treesb = new StringBuilder();
    /// <summary>
    /// 获取树型菜单 排序
    /// </summary>
    /// <returns></returns>
    public static DataTable GetDeptData()
    {
        // Unlike GetTreeDataOrder, this sorts by orderid descending and returns the flat rows
        // without reordering them.
        string sql = "   select  *  from kb_cat  order by orderid desc, id asc  ";
        DataTable dt = DBHelper.Instance.ExeDataSet(sql).Tables[0];
        return dt;
    }

    #endregion

    #region TreeView

    /// <summary>
    /// 生成数据树
    /// </summary>
    /// <param name="tv">TreeView控件</param>
    /// <param name="dataSource">数据源</param>
    /// <param name="parentid">父ID</param>
    public static void CreateTreeViewRecursive(TreeView tv, DataTable dataSource, int parentid, string url)
    {
        CreateTreeViewRecursive(tv.Nodes, dataSource, parentid, url);
    }

    private static void CreateTreeViewRecursive(TreeNodeCollection nodes, DataTable dataSource, int parentid, string url)
    {
        string filterExpression = string.Format("pid={0}", parentid);
        DataRow[] drs = dataSource.Select(filterExpression);

        foreach (DataRow dr in drs)
        {
            TreeNode tn = new TreeNode();

            tn.Text = dr["catname"].ToString();
            tn.Value = dr["id"].ToString();
            tn.Target = "main";
            // Each node links to url?id=<id> and opens in the frame or window named main.
            tn.NavigateUrl = url + "?id=" + dr["id"].ToString();

            nodes.Add(tn);

            // The new node's own id becomes the parent filter for the next level.
            CreateTreeViewRecursive(tn.ChildNodes, dataSource, int.Parse(tn.Value), url);
        }
    }
    #endregion
    #region DropDownList

    /// <summary>
    /// 生成DropDownList
    /// </summary>
    /// <param name="ddlst">DropDownList控件</param>
    /// <param name="dt">数据源</param>
    public static void CreateLevelDropDown(DropDownList ddlst, DataTable dt)
    {
        ArrayList items = new ArrayList();
        DataRow[] toprows = dt.Select("pid=0");
        foreach (DataRow parentRow in toprows)
        {
            CreateLevelDropDownAssistant(dt, ref items, parentRow, string.Empty);
        }
        ListItem[] nitems = new ListItem[items.Count];
        items.CopyTo(nitems);

        ddlst.Items.AddRange(nitems);
    }

    /// <summary>
    /// 生成DropDownList
    /// </summary>
    /// <param name="dt">数据源</param>
    /// <param name="items">返回的ArrayList</param>
    /// <param name="parentRow">父结点DataRow</param>
    /// <param name="curHeader">当前标题</param>
    public static void CreateLevelDropDownAssistant(DataTable dt, ref ArrayList items, DataRow parentRow, string curHeader)
    {
        // The text is the prefix built up so far plus the name, and the value is the category id.
        // The item is built before Delete because a deleted row's fields can no longer be read.
        ListItem item = new ListItem(curHeader + parentRow["catname"].ToString(), parentRow["id"].ToString());

        items.Add(item);
        // Marks the row deleted in the caller's table, so later Select calls, which see only
        // current rows, no longer return it.
        parentRow.Delete();
        DataRow[] rows = dt.Select("pid='" + item.Value + "'");
        // Every child except the last gets ├ and the last gets └. Markers already in the prefix
        // shift so that ├ becomes │ and └ becomes ├. For example, the last grandchild under a
        // non-last child, whose prefix is ├, gets the prefix │└.
        for (int i = 0; i < rows.Length - 1; i++)
        {
            CreateLevelDropDownAssistant(dt, ref items, rows[i], curHeader.Replace("├", "│").Replace("└", "├") + "├");
        }
        if (rows.Length > 0)
            CreateLevelDropDownAssistant(dt, ref items, rows[rows.Length - 1], curHeader.Replace("├", "│").Replace("└", "├") + "└");
    }
    #endregion

    #region 扩展


    /// <summary>
    /// 统计子页面数量
    /// </summary>
    /// <param name="pid"></param>
    public static int GetPageChildCount(int pid)
    {

        // Counts direct children only, not deeper descendants.
        string sql = " select count(*) from kb_cat where pid=" + pid;
        return int.Parse(DBHelper.Instance.ExeScalar(sql).ToString());
    }

    /// <summary>
    /// 删除页面
    /// </summary>
    /// <param name="id"></param>
    public static void DelPageById(int id)
    {
        DBHelper.Instance.ExeNonquery("delete from kb_cat where id=" + id);

    }


    #endregion

    #region JSon

    /// <summary>
    /// Returns JSON for the rows whose rela column equals pId, or whose rela is null when pId is
    /// empty, and recurses for any row that has children. treesb holds the text of the current
    /// level and is flushed into treeResult before and after each recursion, so text builds up in
    /// call order. The outermost call returns the whole tree. treeResult is never cleared, so a
    /// second call on the same instance adds to the earlier text.
    /// </summary>
    public string GetTreeJsonByTable(DataTable table, string idCol, string txtCol, string rela, object pId)
    {
        string result = string.Empty;
        treeResult.Append(treesb.ToString());
        treesb.Clear();
        if (table.Rows.Count > 0)
        {
            treesb.Append("[");
            string expression = string.Empty;
            if (pId.ToString() == "")
            {
                // An empty pId selects roots by a null parent column, not by pid=0.
                expression = string.Format("{0} is null", rela);
            }
            else
            {
                expression = string.Format("{0}='{1}'", rela, pId);
            }
            DataRow[] listRow = table.Select(expression);
            if (listRow.Length > 0)
            {
                foreach (DataRow dr in listRow)
                {
                    // Each node carries href #catid=<id>, link false, the text escaped with
                    // JavaScriptStringEncode, and the id repeated as tags.
                    treesb.Append("{\"href\":\"#catid=" + dr[idCol] + "\",\"link\":\"false\",\"text\":\"" + System.Web.HttpUtility.JavaScriptStringEncode(dr[txtCol].ToString()) + "\",\"tags\":\"" + dr[idCol] + "\"");

                    // Checks for children before writing a nodes key, so leaf nodes get no nodes
                    // property.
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
                // Earlier text has already been flushed into treeResult, so the last character of
                // treesb is the comma just added after the final node.
                treesb = treesb.Remove(treesb.Length - 1, 1);
            }
            treesb.Append("]");
            treeResult.Append(treesb.ToString());
            result = treeResult.ToString();
            treesb.Clear();
        }
        return result;
    }

    #endregion
}
