/*
 * Searches article contents for the key in the query string. The key is cut to 50 characters,
 * stored in a hidden field and matched with LIKE against passed articles, newest first. At most
 * 100 matches are bound to the ListView, and the result count is shown beside it.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using Dotnet.Controls;

namespace Kbase.kbase
{
    public class search : System.Web.UI.Page
    {
        protected HiddenField hf_key;
        protected Label lbl_count;
        protected ListView lv_lists;
        protected DataPager DataPager1;

        protected void Page_Load(object sender, EventArgs e)
        {
            // The query runs only on the first request; postbacks do not run it again.
            if (!Page.IsPostBack)
            {
               
                Bind();
            }
        }

        public void Bind()
        {
            // A missing key becomes an empty string, which between the % wildcards matches every
            // passed article.
            string key =Server.UrlDecode(Request.QueryString["key"]??"");

            if (key.Length > 50)
                key = key.Substring(0, 50);
            hf_key.Value = key;

            // The key is sent as a parameter and wrapped in % on the server, so any % or _ typed
            // by the user still act as wildcards.
            string sql = " select  top 100 id, title, catid  from kb_news where ispass=1  and  contents like '%'+@key+'%'  ";

            sql += " order by id  desc   ";

           
            SqlParameter[] sqlPara = new SqlParameter[]{
		                                new SqlParameter("@key",key)
	                                };
            DataSet ds = DBHelper.Instance.ExeDataSet(sql, sqlPara);
           

            // Because of top 100, this count is never more than 100.
            lbl_count.Text = ds.Tables[0].Rows.Count.ToString();
            lv_lists.DataSource = ds;
            lv_lists.DataBind();
        }
    }
}
