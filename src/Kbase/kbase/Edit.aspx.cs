/*
 * Lets a user propose a content change for a kb_cat page instead of editing it directly. With
 * t=update, the posted content is inserted into kb_draft and the page is marked isaudit=1.
 * Otherwise the title and content are loaded, and the newest draft replaces the published text
 * when one exists.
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

namespace Kbase.kbase
{
    public partial class Edit : System.Web.UI.Page
    {
        public string id = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            int _userid = UserHelper.GetUserId;
            string _username = UserHelper.GetUserName;

            id = Request["id"];
            if (string.IsNullOrEmpty(id))
            {
                return;
            }
            int kid = int.Parse(id);



            if (Request["t"] == "update")
            {
                SqlParameter[] parms = {

      new SqlParameter("@contents",Request["cnt"]),
                                            new SqlParameter("@id",int.Parse(Request["id"]))


    };
                // Both statements run as one batch with the same @id, and each save adds a new
                // draft row instead of replacing the last one.
                string sql = @" insert into kb_draft (kid,contents) values (@id,@contents); " + 
                                                        "update kb_cat set isaudit=1 where id=@id ";


                DBHelper.Instance.ExeNonquery(sql, parms);

                Response.End();


            }
            else
            {
            // Two result sets come back: the page row, and the draft with the highest id for it;
            // Tables[1] is empty when there is no draft.
            DataSet ds = DBHelper.Instance.ExeDataSet(" select catname,contents from kb_cat where id=" + kid + @"; 
select top 1 * from kb_draft where kid="+kid+" order by id desc  ");

            DataRow dr = ds.Tables[0].Rows[0];
            this.txt_title.Text = dr["catname"].ToString();
            this.contents.Text = dr["contents"].ToString();
            if (ds.Tables[1].Rows.Count>0) { 
               this.contents.Text = ds.Tables[1].Rows[0]["contents"].ToString();  
            }
            }

        }
    }
}
