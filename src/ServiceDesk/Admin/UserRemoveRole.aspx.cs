/*
 * Deletes one users_usersinroles row on every load. The id must parse as an integer; otherwise
 * int.Parse throws and nothing is deleted.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

using System.Web.UI.WebControls;

namespace ServiceDesk.Admin
{
    public class UserRemoveRole : AdmBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            int id = int.Parse(Request["id"]);

            DBHelper.Instance.ExeNonquery(" delete from users_usersinroles where id=" + id);
        }
    }
}
