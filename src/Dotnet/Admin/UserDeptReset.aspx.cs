/*
 * Rebuilds the department table from the departments users actually have, then drops the cached
 * department data so the next reader reloads it.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;


using System.Web.UI.WebControls;
using System.Data.SqlClient;
namespace Dotnet.Admin
{
    public class UserDeptReset : AdmBase
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.Button Button2;

        protected void Page_Load(object sender, EventArgs e)
        {

        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            // The truncate comes first so the table ends up with exactly one row per distinct
            // non-empty Department. Rows whose Department is NULL also fail the != test and are
            // left out.
            String sql = @"
            truncate table users_dept
            insert into users_dept(catname)
            select distinct Department from users_users where  Department!='' 
            ";
            DBHelper.Instance.ExeNonquery(sql);
             Cache.Remove("deptstring");
            Cache.Remove("dept");

            Helper.Result(this, "操作成功");
            
        }
    }
}
