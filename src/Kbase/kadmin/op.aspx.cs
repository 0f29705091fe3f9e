/*
 * Handles tree edits chosen by t: add, update (rename), del and move. Requests without a logged-in
 * user return nothing. The node being acted on (fromid for a move, pid otherwise) gives the root
 * id, and the edit goes ahead only for designers of that root, or for writers when adding or when
 * they created the node. A move reparents through MoveInner, renumbers the siblings under pid,
 * then gives the moved node an end or half-step orderid.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace Kbase.kadmin
{
    public partial class Op : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            int _userid = UserHelper.GetUserId;
            if (_userid <= 0)
            {
                return;
            }
            string t = Request["t"];
            string pid = Request["pid"];
            string name = Request["name"];

            // 高级用户可做全部操作；读写用户可新建，改名、删除、移动只限自己创建的
            DataRow node = DBHelper.Instance.ExeDataSet("select path, createuid from kb_cat where id=" + int.Parse(t == "move" ? Request["fromid"] : pid)).Tables[0].Rows[0];
            PageSecurity sec = new PageSecurity(int.Parse(node["path"].ToString().Split('.')[1]));
            // A denied request ends with an empty response.
            if (!sec.MayDesignTree && !(sec.MayWriteTree && (t == "add" || node["createuid"].ToString() == _userid.ToString())))
            {
                return;
            }

            if (t == "add")
            {
                string doctype = Request["doctype"];

                // PageTreeHelper.InsertPage returns the new id, which is then stamped with the
                // current user as creator and with doctype; a null doctype is stored as "".
                object retId = PageTreeHelper.InsertPage(int.Parse(pid), name);

                DBHelper.Instance.ExeNonquery("update kb_cat set createuid=" + UserHelper.GetUserId.ToString() + ",  doctype=@doctype where id=" + retId,
                    new SqlParameter[] { new SqlParameter("@doctype", doctype ?? "") });

                Response.Write(retId);
            }
            else if (t == "update")
            {
                // For update, pid holds the id of the node being renamed.
                PageTreeHelper.UpdateFoldername(name, int.Parse(pid));
            }
            else if (t == "del")
            {

                // 废弃整个目录
                string sql = @" 
   declare @path nvarchar(500) 
  select @path=path from kb_cat where id=" + int.Parse(pid) + ";" + @"
 delete from  kb_cat  where path like @path+'%'  ";
                // Deletes the node and every row whose path starts with its path, which is the
                // whole subtree.
                DBHelper.Instance.ExeNonquery(sql);

            }
            else if (t == "move")
            {
                string fromid = int.Parse(Request["fromid"]).ToString();
                string toid = int.Parse(Request["toid"]).ToString();
                string moveType = Request["moveType"];
                pid = int.Parse(Request["pid"]).ToString();
                // inner makes toid the new parent; any other moveType places the node beside toid,
                // so it is reparented to pid.
                if (moveType == "inner")
                {
                    MoveInner(fromid, toid);
                }
                else
                {
                    MoveInner(fromid, pid);
                }

                {
                    // 统一排序
                    string _sql = "select id from kb_cat where pid=" + pid + " order by orderid asc ";
                    // The siblings under pid are renumbered 0, 1, 2 in their current order, so
                    // orderids 3, 7, 9 become 0, 1, 2 and the half-step below falls between
                    // neighbours.
                    DataSet ds = DBHelper.Instance.ExeDataSet(_sql);
                    int orderid = 0;
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        _sql = _sql + " update kb_cat set orderid=" + orderid.ToString() + " where id=" + dr["id"] + "; ";
                        orderid++;
                    }
                    DBHelper.Instance.ExeNonquery(_sql);
                }
                if (moveType == "inner")
                {
                    // For inner, the node goes after the highest orderid under pid plus 10. With
                    // no rows the DBNull reads as "", so the result is 10.
                    string orderids = DBHelper.Instance.ExeScalar("select MAX(orderid) from kb_cat where pid=" + pid)?.ToString() ?? "";

                    if (string.IsNullOrEmpty(orderids))
                    {
                        orderids = "0";
                    }
                    decimal orderid = decimal.Parse(orderids) + (decimal)10;
                    DBHelper.Instance.ExeNonquery("update kb_cat set orderid=" + orderid.ToString() + " where id=" + fromid);

                }
                else
                {
                    // 当前orderid值，上下部分加0.5

                    double orderid = double.Parse(DBHelper.Instance.ExeScalar("  select orderid from kb_cat where id=" + toid).ToString());
                    // prev puts the node 0.5 before toid and any other type 0.5 after; toid at 2
                    // gives 1.5 or 2.5.
                    if (moveType == "prev")
                    {
                        orderid = orderid - 0.5;
                    }
                    else
                    {
                        orderid = orderid + 0.5;
                    }
                    DBHelper.Instance.ExeScalar("  update kb_cat set  orderid=" + orderid.ToString() + " where id=" + fromid);

                }

            }
        }

        /// <summary>
        /// Reparents treeid under pid and rewrites paths. The node's path becomes the parent's path
        /// plus treeid and ".", and every path containing the old path has it replaced, so
        /// descendants move too. Moving 12 from ".5.12." under 7 (".5.7.") gives ".5.7.12.", and
        /// child ".5.12.30." becomes ".5.7.12.30.".
        /// </summary>
        public void MoveInner(string treeid, string pid)
        {
            string oldpath = DBHelper.Instance.ExeScalar("select path from kb_cat where id=" + treeid)?.ToString() ?? "";
            string newpath = DBHelper.Instance.ExeScalar("select path from kb_cat where id=" + pid).ToString();
            string sql = "  update kb_cat set  pid=" + pid + "  where id=" + treeid;
            DBHelper.Instance.ExeScalar(sql);

            string path = newpath + treeid + ".";
            string sqlupdateChild = "  update kb_cat set   path=replace(path,'" + oldpath + "','" + path + "')";

            DBHelper.Instance.ExeNonquery(sqlupdateChild);
            string sqlupdatetreepath = "  update kb_cat set path='" + path + "' where id=" + treeid;
            DBHelper.Instance.ExeNonquery(sqlupdatetreepath);


        }
    }
}
