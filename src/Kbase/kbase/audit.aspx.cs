/*
 * Admin review of pending drafts. t=pass copies the newest draft for an id into kb_cat.contents
 * and deletes all its drafts, and t=deny only deletes them; both end the response. Otherwise the
 * grid lists each kid with its latest draft id. Non-admins get neither actions nor list.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Kbase.kbase
{
    public partial class audit : System.Web.UI.Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {
            if (Request["t"] == "pass")
            {
                if (R.IsAdmin)
                {
                    // The exists guard leaves contents unchanged when no draft exists, and the
                    // delete then removes nothing.
                    string sql = @"
declare @cnts nvarchar(max)
declare @id int
set @id=$$
select top 1 @cnts=contents from kb_draft where kid=@id order by id desc 
update kb_cat set contents=@cnts,createdate=GETDATE() where id=@id and exists (select * from kb_draft where kid=@id);
delete from kb_draft where kid=@id
";

                    // $$ is replaced by the parsed integer id, so a non-numeric id throws before
                    // any SQL runs.
                    sql = sql.Replace("$$", int.Parse(Request["id"]).ToString());
                    DBHelper.Instance.ExeNonquery(sql);

                    Response.End();
                }

            }

            if (Request["t"] == "deny")
            {
                if (R.IsAdmin)
                {

                    string sql = " delete from kb_draft where kid=" + int.Parse(Request["id"]).ToString();
                    DBHelper.Instance.ExeNonquery(sql);

                    Response.End();
                }

            }


            // The list is built only when neither action ended the response.
            if (R.IsAdmin)
                {
                string sql = @"select MAX(id) id ,kid from  kb_draft group by kid";
                gv_lists.DataSource = DBHelper.Instance.ExeDataSet(sql);
                gv_lists.DataBind();
                }






        }
    }
}
