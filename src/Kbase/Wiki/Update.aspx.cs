/*
 * Loads and saves one kb_cat page. Requests without a logged-in user end with an empty response.
 * The page's root id is taken from its path, and PageSecurity on that root decides access: without
 * write rights the user is sent to xx.aspx, and ph_op is shown only to designers or to the page's
 * creator. With t=update the posted title, content and tags are saved and the tag links rebuilt;
 * otherwise the row fills the edit boxes.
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


namespace  Kbase.Wiki
{
    public partial class Update : System.Web.UI.Page
    {
        /// <summary>
        /// Raw id from the request; it stays null or empty when none was given.
        /// </summary>
        public string id = "";



        protected void Page_Load(object sender, EventArgs e)

        {
              int _userid = UserHelper.GetUserId;
            string _username = UserHelper.GetUserName;
            if (_userid <= 0)
            {
                Response.End();
                return;
            }

            id = Request["id"];

            // With no id the request returns before any lookup or access check.
            if (string.IsNullOrEmpty(id))
            {
                return;
            }
            try
            {
                // A non-numeric id or a missing row throws here, and the catch below turns that
                // into status 500.
                DataSet ds = DBHelper.Instance.ExeDataSet(" select createuid,path, createusername from  kb_cat where id=" + int.Parse(id));

                DataRow dr = ds.Tables[0].Rows[0];

                // The path is dot-delimited with a leading dot, so index 1 is the root id;
                // ".5.12." gives 5.
                int rootid = int.Parse(dr["path"].ToString().Split('.')[1]);
                int uid = 0;
                // An empty createuid leaves uid at 0, which never equals a logged-in user id,
                // since those are above 0 here.
                if (dr["createuid"].ToString() != "")
                {
                    uid = int.Parse(dr["createuid"].ToString());
                }
                string username = dr["createusername"].ToString();
                PageSecurity sec = new PageSecurity(rootid);
                if (!sec.MayWriteTree)
                {
                    Helper.Result(this, "无权访问", "xx.aspx");
                    return;
                }
                // ph_op visibility also serves as the edit permission checked below: designers
                // always get it, writers only for pages they created.
                if (sec.MayDesignTree)
                {
                    ph_op.Visible = true;
                }
                else
                {
                    if (sec.MayWriteTree)
                    {
                        if (uid == _userid)
                        {
                            ph_op.Visible = true;
                        }
                    }

                }


                // A save request ends with an empty body after Response.End.
                if (Request["t"] == "update")
                {
                    if (!ph_op.Visible)
                    {
                        Helper.Result(this, "无权访问", "xx.aspx");
                        return;
                    }
                    // Title and tags arrive URL-encoded and are decoded; cnt is stored as
                    // received.
                    string _tags = Server.UrlDecode( Request["tags"]);
                    _tags = TagHelper.Format(_tags);
                    SqlParameter[] parms = {
        new SqlParameter("@title",Server.UrlDecode( Request["title"])),
      new SqlParameter("@contents",Request["cnt"]),
                                            new SqlParameter("@id",int.Parse(Request["id"])),
                                            new SqlParameter("@createuid",_userid),
                                            new SqlParameter("@createusername",_username),
                                             new SqlParameter("@tags",_tags)

    };
                    string sql = "";
                    // An empty createusername makes the first save record the editor as creator;
                    // later saves fill only the lastupdate columns.
                    if (username == "")
                    {
                        sql = "update kb_cat set catname=@title,contents=@contents ,tags=@tags ,createuid=@createuid, createusername=@createusername,createdate=getdate()  where id=@id ";
                    }
                    else
                    {
                        sql = "update kb_cat set catname=@title,contents=@contents ,tags=@tags ,lastupdateuid=@createuid, lastupdateusername=@createusername,lastupdatedate=getdate()  where id=@id ";
                    }

                    DBHelper.Instance.ExeNonquery(sql, parms);

                    // Old tag links are deleted before the new ones are added, so tags removed
                    // from the text disappear.
                    TagHelper.DeleteTag(int.Parse(id));
                    TagHelper.AddTag(_tags, int.Parse(id), "");

                    Response.End();
                    return;

                }

                ds = DBHelper.Instance.ExeDataSet(" select * from kb_cat where id=" + int.Parse(id));
                dr = ds.Tables[0].Rows[0];
                this.txt_title.Text = dr["catname"].ToString();
                this.txt_init.Text = dr["contents"].ToString();
                this.txt_tags.Text = dr["tags"].ToString();
            }
            catch (Exception ex) when (!(ex is System.Threading.ThreadAbortException))
            {
                // Reached for any error except the ThreadAbortException raised by Response.End,
                // which the filter lets propagate.
                Response.StatusCode = 500;
            }

        }
    }
}
