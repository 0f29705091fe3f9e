/*
 * Replaces qywx_dept with the departments returned by QywxParam.GetQywxDept, from the button or on
 * load with from=exe. ExeDept truncates only after the fetch returned a non-null array, so a null
 * result leaves the old rows in place. All inserts then go to the server as one batch.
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
    public partial class Wx_Dept_Tongbu : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Request.QueryString["from"] == "exe")
            {
                ExeDept();
            }
        }

       
        public void ExeDept(bool isapp = true)
        {
            QywxDept[] depts = null;
            if (isapp) {
                depts = QywxParam.GetQywxDept(true);
            }
            else
                depts = QywxParam.GetQywxDept(false);
            if (depts == null)
                return;
            //先清内容
            DBHelper.Instance.ExeNonquery("truncate table qywx_dept");
            StringBuilder sb = new StringBuilder();
            string sql = "";
            
            foreach (var item in depts)
            {
                // Quotes in names are doubled, and a null name becomes an empty string; the order
                // value is stored as given.
                sql = "insert into qywx_dept(deptid,deptname,parentid,orderid) values ("
                    + item.id.ToString()
                    + ",'" + item.name?.Replace("'", "''") + "'," + item.parentid.ToString()
                    + "," + item.order.ToString() + "); ";
                sb.Append(sql);
            }
            // An empty array leaves the table truncated and empty, because no batch is sent.
            if (sb.ToString()!="")
            {
                DBHelper.Instance.ExeNonquery(sb.ToString());
            }
        }

        /// <summary>
        /// 执行同步
        /// </summary>
        protected void Button1_Click(object sender, EventArgs e)
        {
            ExeDept();
            Helper.Result(this, " 操作成功");
        }
    }
}
