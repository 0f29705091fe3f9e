/*
 * Loads and saves one kb_cat page with the same rules as the wiki update page. The root id comes
 * from the path, PageSecurity decides access, and ph_op marks the right to edit. With t=update the
 * URL-decoded title, content and tags are saved and the tag links rebuilt. Otherwise _title and
 * _tags are filled from the row as public fields for the page.
 */
using System;
using System.Data;
using System.Linq ;  
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

namespace Kbase.kadmin
{
    public partial class xls : System.Web.UI.Page
    {
        /// <summary>
        /// Raw id from the request; it stays null or empty when none was given.
        /// </summary>
        public string id = "";


      /// <summary>
      /// Both stay "" until a row is read or a save request sets _tags.
      /// </summary>
      public string _title = "";
      public string _tags = "";


        protected void Page_Load(object sender, EventArgs e)
        {


            // The user id is used only for the creator comparison and for the editor columns
            // written on save.
            int _userid = UserHelper.GetUserId;
            string _username = UserHelper.GetUserName;



            id = Request["id"];

            if (string.IsNullOrEmpty(id))
            {
                return;
            }

            // A non-numeric id or a missing row throws here; this page has no catch.
            DataSet ds = DBHelper.Instance.ExeDataSet(" select createuid,path, createusername from  kb_cat where id=" + int.Parse(id));

            DataRow dr = ds.Tables[0].Rows[0];

            // Index 1 of the dot-delimited path is the root id, so ".5.12." gives 5.
            int rootid = int.Parse(dr["path"].ToString().Split('.')[1]);
            int uid=0;
            if (dr["createuid"].ToString() != "") {
                uid = int.Parse(dr["createuid"].ToString());
            }
            string username = dr["createusername"].ToString();
            PageSecurity sec = new PageSecurity(rootid);
            if (!sec.MayWriteTree)
            {

                Helper.Result(this, "无权访问", "xx.aspx");
                return;
            }

            // ph_op visibility is the edit permission checked on save: designers always have it,
            // writers only for pages they created.
            if (sec.MayDesignTree)
            {
                ph_op.Visible = true;
            } else
            {
                if (sec.MayWriteTree)
                {
                    if( uid== _userid)
                    {
                        ph_op.Visible = true;
                    }
                }

            }





            if (Request["t"] == "update")
            {
                if (!ph_op.Visible)
                {
                    Helper.Result(this, "无权访问", "xx.aspx");
                    return;
                }
                // Unlike the wiki update page, the content is URL-decoded here as well as the
                // title and tags.
                _tags = TagHelper.Format(Server.UrlDecode(Request["tags"]));
                SqlParameter[] parms = {
        new SqlParameter("@title",Server.UrlDecode( Request["title"])),
      new SqlParameter("@contents",Server.UrlDecode( Request["cnt"])),
                                            new SqlParameter("@id",int.Parse(Request["id"]))
                                            ,new SqlParameter("@createuid",_userid)
                                            ,new SqlParameter("@createusername",_username),
                                              new SqlParameter("@tags",_tags)
    };
                string sql = "";
                // An empty createusername makes this save record the editor as creator; otherwise
                // only the lastupdate columns change.
                if (username == "")
                {
                    sql = "update kb_cat set catname=@title,contents=@contents ,tags=@tags ,createuid=@createuid, createusername=@createusername,createdate=getdate()  where id=@id ";
                }
                else
                {
                    sql = "update kb_cat set catname=@title,contents=@contents ,tags=@tags ,lastupdateuid=@createuid, lastupdateusername=@createusername,lastupdatedate=getdate()  where id=@id ";
                }

                DBHelper.Instance.ExeNonquery(sql, parms);

                // Old tag links are removed before the new ones are added, so dropped tags
                // disappear.
                TagHelper.DeleteTag(int.Parse(id));
                TagHelper.AddTag(_tags, int.Parse(id), "");




                Response.End();


            }
            else
            {
                ds = DBHelper.Instance.ExeDataSet(" select catname, tags from kb_cat where id=" + int.Parse(id));
                dr = ds.Tables[0].Rows[0];
                _title = dr["catname"].ToString();
                _tags = dr["tags"].ToString();


            }

        }
    }
}
