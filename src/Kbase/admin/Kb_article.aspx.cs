/*
 * Admin list of non-deleted kb_news items with their category names. ddl_cat filters the list and
 * ddl_cat2 is the target for moving checked items; every change rebinds through Bind. EditLink
 * sends each row to the editor page for its type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using DNHelper;

namespace Kbase.admin
{
    public partial class Kb_article : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {

                DataTable ds = PageTreeHelper.GetPageTreeDataTable();
                PageTreeHelper.CreateLevelDropDown(ddl_cat, ds);
                // ddl_cat2 gets the same entries as the filter list.
                foreach (ListItem item in ddl_cat.Items)
                {
                    ddl_cat2.Items.Add(item);

                }


                // The first load binds with the filter list's default selection.
                Bind();
            }

        }


        public void Bind()
        {


            string strsql = " SELECT kb_news.id, catname, types, [title], kb_news.[catid], kb_news.orderid,click FROM [kb_news]\r\nleft join kb_cat on  kb_news.catid=kb_cat.id  where isdeleted=0  ";


            // The value "0" applies no category filter; any other value is appended to the SQL as
            // it is.
            if (ddl_cat.SelectedItem.Value != "0")
            {
                strsql = strsql + " and kb_news.catid=" + ddl_cat.SelectedItem.Value;
            }

            // Newest ids first.
            strsql = strsql + " order by   id desc ";



            DataSet ds = DBHelper.Instance.ExeDataSet(strsql);


            list1.DataSource = ds;
            list1.DataBind();


        }



        protected void ddl_cat_SelectedIndexChanged(object sender, EventArgs e)
        {
            Bind();
        }

        protected void btn_move_Click(object sender, EventArgs e)
        {
            // hf_ids holds comma-separated ids and only integer entries are kept, so "3,x,7"
            // becomes "3,7". With no valid entry, no update runs.
            string ids = Request["hf_ids"];
            List<string> idlist = new List<string>();
            foreach (string s in (ids ?? "").Split(','))
            {
                int kid;
                if (int.TryParse(s, out kid)) idlist.Add(kid.ToString());
            }
            if (idlist.Count > 0)
            {
                string strsql = " update kb_news set  catid=@catid where id in (" + string.Join(",", idlist) + ") ";
                DBHelper.Instance.ExeNonquery(strsql, new SqlParameter[] { new SqlParameter("@catid", ddl_cat2.SelectedItem.Value) });
            }
            // Rebinds even when nothing moved.
            Bind();
        }

        /// <summary>
        /// Unknown types give an empty link, and a null argument throws on ToString.
        /// </summary>
        public string EditLink(object _types, object _kid)
        {

            string types = _types.ToString();
            string kid = _kid.ToString();
            if (types == "markdown")
            {
                return "Kb_Article_New.aspx?id=" + kid;
            }
            else if (types == "richtext")
            {
                return "Kb_Doc_New.aspx?id=" + kid;
            }
            else if (types == "sheet")
            {
                return "Kb_sheet_New.aspx?id=" + kid;
            }

            return "";
        }
    }

}
