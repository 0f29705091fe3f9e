/*
 * Rebuilds dd_dept from Dd.DdParam.GetDdDept. Each run first truncates the table, then ExeDept
 * starts from id 1. It runs from the button or on load with from=exe.
 */
using DNHelper;
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;

namespace Admin
{
    public partial class DingTalk_Dept_Tongbu : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Request.QueryString["from"] == "exe")
            {
                DBHelper.Instance.ExeNonquery("truncate table dd_dept ");
                ExeDept(1);
            }
        }

        /// <summary>
        /// Every recursive call overwrites this field, but the running loop keeps its own reference
        /// to its array, so the walk is not disturbed.
        /// </summary>
        Dd.DdDept[] depts = null;
        /// <summary>
        /// Each returned department's id is passed back into ExeDept before the current batch is
        /// sent, so rows found by deeper calls are written before the batch of the level that found
        /// them. A null result ends that branch.
        /// </summary>
        public  void ExeDept(int i )
        {
            depts = Dd.DdParam.GetDdDept(i);
            if (depts == null)
                return;

            StringBuilder sb = new StringBuilder();
            string sql = "";
            foreach (var item in depts)
            {
                // Single quotes in names are doubled so a name such as R'D stays one literal; a
                // null name becomes an empty string. orderid is always 0.
                sql = "insert into dd_dept(deptid,deptname,parentid,orderid) values ("
                    + item.dept_id.ToString()
                    + ",'" + item.name?.Replace("'", "''") + "'," + item.parent_id.ToString()
                    + ",0); ";
                sb.Append(sql);
                ExeDept(item.dept_id);
            }
            if (sb.ToString() != "")
            {
                DBHelper.Instance.ExeNonquery(sb.ToString());
            }
           

        }

        /// <summary>
        /// 执行同步
        /// </summary>
        protected void Button1_Click(object sender, EventArgs e)
        {
            DBHelper.Instance.ExeNonquery("truncate table dd_dept ");
            ExeDept(1);
            Helper.Result(this, " 操作成功");
        }
    }
}
