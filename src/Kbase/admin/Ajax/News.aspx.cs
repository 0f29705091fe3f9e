/*
 * Ajax endpoint for logged-in users that adds, updates or soft-deletes kb_news rows. The t value
 * picks the operation and, for adds, the stored type. Any other t writes nothing and returns an
 * empty body.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json.Linq;
using System.Data.SqlClient;
using DNHelper;

namespace Kbase.admin.ajax
{
    public partial class News : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            int uid = UserHelper.GetUserId;
            if (uid <= 0)
            {
                // Anonymous callers get an empty response and no change.
                return;
            }

            string title = Server.UrlDecode(Request["title"]);
            string cnt = Server.UrlDecode(Request["cnt"]);
            string catid = Server.UrlDecode(Request["catid"]);
            string t = Server.UrlDecode(Request["t"]);
            if (t == "add" || t == "adddoc" || t == "addsheet")
            {
                // t maps to the stored type: add gives markdown, adddoc gives richtext, addsheet
                // gives sheet.
                string types = "markdown";
                if (t == "add") types = "markdown";
                if (t == "adddoc") types = "richtext";
                if (t == "addsheet") types = "sheet";
                SqlParameter[] ps = new SqlParameter[] {
            new SqlParameter("@title",title),
            new SqlParameter("@contents",cnt),
            new SqlParameter("@catid",catid),
            new SqlParameter("@types",types)
            };
                // Inserts the row and reads its identity with SCOPE_IDENTITY. It copies that into
                // orderid so a new item starts with a unique order value, then selects it as the
                // scalar written back.
                string strsql = @"
 declare @id int
insert into kb_news(title,contents,catid,types) values (@title,@contents,@catid,@types) ; 
select @id=SCOPE_IDENTITY()
update kb_news set orderid=@id
where id=@id
select @id
";

                Response.Write(DBHelper.Instance.ExeScalar(strsql, ps));
            }

            // Updates leave types unchanged, so a row keeps the editor type it was created with.
            if (t == "update" || t == "updatedoc" || t == "updatesheet")
            {
                SqlParameter[] ps = new SqlParameter[] {
            new SqlParameter("@title",title),
            new SqlParameter("@contents",cnt),
            new SqlParameter("@catid",catid),
            new SqlParameter("@id",Int32.Parse(Request["id"]))
            };

                string strsql = @"update kb_news set title=@title,contents=@contents, catid=@catid where id=@id ";
                DBHelper.Instance.ExeNonquery(strsql, ps);

            }

            if (t == "del" || t == "deldoc" || t == "delsheet")
            {
                // Soft delete: the row stays and is hidden by the isdeleted filters; Int32.Parse
                // throws on a missing id.
                string strsql = "UPDATE  kb_news set isdeleted=1  where id=" + Int32.Parse(Request["id"]);
                DBHelper.Instance.ExeNonquery(strsql);

            }

        }
    }
}
