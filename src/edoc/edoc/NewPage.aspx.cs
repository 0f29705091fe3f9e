/*
 * Dialog for the kb_cat folder tree, with one panel each for add (also used when action is missing
 * or empty), edit, del and move. Page_Load shows the panel, fills the role checklist or parent
 * drop-down on first load and labels the current folder. Each button writes kb_cat, and most clear
 * the cached "treecat" tree. Each then emits script that refreshes the parent tree and closes the
 * layer dialogs.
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
namespace edoc.edoc
{
    public partial class NewPage : System.Web.UI.Page
    {

        /// <summary>
        /// Folder the action works on, taken from the treeid query value; 0 means the root.
        /// </summary>
        private int treeid = 0;

        private string action = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            // Clears the session copy of the category tree on every request, whether or not a
            // button is clicked.
            Session["treecat"] = null;
            action = Request.QueryString["action"];

            if (string.IsNullOrEmpty(Request.QueryString["treeid"]))
            {
                treeid = 0;
            }
            else
            {
                // int.Parse throws on a non-numeric treeid.
                treeid = int.Parse(Request.QueryString["treeid"]);
            }

            if (action == "add" || action == "" || action == null)
            {

                pnl_new.Visible = true;

                ph_role.Visible = true;
                if (!this.Page.IsPostBack)
                {
                    DataTable dt = UsersHelper.GetAllRoles();
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Roles named upload or audit, in any letter case, are left out of the
                        // checklist.
                        if (dr["rolename"].ToString().ToLower()!="upload" && dr["rolename"].ToString().ToLower()!="audit")
                        {
                            cbl_role.Items.Add(dr["rolename"].ToString());
                        }

                    }
                    cbl_role.SelectedIndex = 0;
                }
            }
            if (action == "edit")
            {
                pnl_edit.Visible = true;
                ph_role.Visible = true;
                // Edit leaves the boxes unchecked here; the folder's stored roles are checked
                // further down on the first load.
                if (!this.Page.IsPostBack)
                {
                    DataTable dt = UsersHelper.GetAllRoles();
                    foreach (DataRow dr in dt.Rows)
                    {
                        if (dr["rolename"].ToString().ToLower() != "upload" && dr["rolename"].ToString().ToLower() != "audit")
                        {
                            cbl_role.Items.Add(dr["rolename"].ToString());
                        }

                    }
                }
            }
            if (action == "del")
            {
                pnl_del.Visible = true;
            }

            if (action == "move")
            {
                pnl_move.Visible = true;
                if (!this.Page.IsPostBack)
                {
                    DataTable ds = PageTreeHelper.GetPageTreeDataTable();
                    PageTreeHelper.CreateLevelDropDown(ddl_parentname, ds);
                    try
                    {
                        // FindByValue returns null when treeid is not in the list, and the empty
                        // catch then keeps the default selection.
                        ddl_parentname.Items.FindByValue(treeid.ToString()).Selected = true;
                    }
                    catch
                    { };
                }
            }

            if (!this.Page.IsPostBack)
            {
                // On first load, treeid 0 labels the parent as the root; otherwise the folder's
                // row must exist, since Rows[0] throws on no match.
                if (treeid == 0)
                {
                    lbl_parent.Text = "根目录";

                }
                else
                {
                    DataSet ds = DBHelper.Instance.ExeDataSet(" select  * from kb_cat where id=" + treeid);

                    // One name fills the parent label, the three panel labels and the rename
                    // textbox.
                    lbl_parent.Text = lbl_foldername.Text = lbl_foldername2.Text = lbl_foldername3.Text = txt_newfoldername2.Text = ds.Tables[0].Rows[0]["catname"].ToString();

                    if (action == "edit")
                    {
                        Helper.SetCheckBoxListValue(ds.Tables[0].Rows[0]["roles"].ToString(), cbl_role);
                    }
                }
            }

        }

        protected void btn_new_Click(object sender, EventArgs e)
        {
            // InsertPage's return value is used as the new row's id for the roles update.
            object pid = PageTreeHelper.InsertPage(treeid, this.txt_foldername.Text);
            string roles = Helper.GetCheckBoxListText(cbl_role);
            DBHelper.Instance.ExeNonquery("update kb_cat set roles=@roles where id=@id", new SqlParameter[] { new SqlParameter("@roles", roles ?? ""), new SqlParameter("@id", pid) });
            // Refreshes the parent window's tree at treeid and closes its layer dialogs.
            this.Page.RegisterClientScriptBlock("close", "<script>parent.GetTree(" + treeid + ");parent.layer.closeAll(); </script>");

        }

        protected void btn_edit_Click(object sender, EventArgs e)
        {
             

             


            // Renames first, then stores the checked roles; treeid is an int, so only a number
            // enters the SQL text.
            PageTreeHelper.UpdateFoldername(txt_newfoldername2.Text, treeid);
            string roles = Helper.GetCheckBoxListText(cbl_role);

            DBHelper.Instance.ExeNonquery("update kb_cat set roles=@roles where id=" + treeid, new SqlParameter[] { new SqlParameter("@roles", roles ?? "") });
            HttpContext.Current.Cache.Remove("treecat");
            Session["treecat"] = null;
            this.Page.RegisterClientScriptBlock("close", "<script>parent.GetTree(" + treeid + ");parent.layer.closeAll(); </script>");

            

        }

        protected void btn_del_Click(object sender, EventArgs e)
        {
            PageTreeHelper.DelPage(treeid);
            HttpContext.Current.Cache.Remove("treecat");
            Session["treecat"] = null;
            this.Page.RegisterClientScriptBlock("close", "<script>parent.GetTree(-1);parent.layer.closeAll(); </script>");
        }


        protected void btn_move_Click(object sender, EventArgs e)
        {
            string parentid = ddl_parentname.SelectedItem == null ? "0" : ddl_parentname.SelectedItem.Value;
            // Moving a folder under itself is refused.
            if (treeid.ToString() == parentid)
            {
                Helper.Result(this, "无法将自己类移动到自己类中");
                return;
            }
            string currentpath = "";
            // When neither end is the root, a source with an empty path is refused. So is a target
            // whose path starts with the source's path, such as target ".3.8." under source ".3.".
            if (ddl_parentname.SelectedItem.Value != "0")
            {
                if (treeid != 0)
                {
                    string _path = DBHelper.Instance.ExeScalar(" select path from  kb_cat where id=" + treeid) + "";
                    currentpath = DBHelper.Instance.ExeScalar("select path from kb_cat where id=@id", new SqlParameter[] { new SqlParameter("@id", ddl_parentname.SelectedItem.Value) }) + "";
                    if (_path == "")
                    {
                        Helper.Result(this, "无法移动根分类");
                        return;
                    }
                    if (currentpath.StartsWith(_path))
                    {
                        Helper.Result(this, "无法将类别移到自己子类中");
                        return;
                    }
                }
            }



            string sourcepath = DBHelper.Instance.ExeScalar("select path from kb_cat where id=" + treeid) + "";
            //目的
            currentpath = "";
            if (ddl_parentname.SelectedItem.Value != "0")
            {
                currentpath = DBHelper.Instance.ExeScalar("select path from kb_cat where id=@id", new SqlParameter[] { new SqlParameter("@id", ddl_parentname.SelectedItem.Value) }).ToString();
            }
            else
            {
                // A root target uses "." as the base path, giving top-level folders paths like
                // ".3.".
                currentpath = ".";
            }



            string strsql = " update kb_cat set  pid=@pid  where id=" + treeid;
            DBHelper.Instance.ExeScalar(strsql, new SqlParameter[] { new SqlParameter("@pid", parentid) });
            //path字段更改 被移动的记录下的子目录及文件都要更改
            string path = currentpath + treeid + ".";

            // Runs on every row and replaces the old path text wherever it occurs, so a child
            // ".3.8.12." under source ".3.8." becomes ".5.8.12.".
            string strsql2 = " update kb_cat set   path=replace(path,@sourcepath,@path)";

            DBHelper.Instance.ExeNonquery(strsql2, new SqlParameter[] { new SqlParameter("@sourcepath", sourcepath), new SqlParameter("@path", path) });

            // Also sets the moved row's own path directly, whatever the replace did to it.
            strsql = " update kb_cat set path=@path where id=" + treeid;

            DBHelper.Instance.ExeNonquery(strsql, new SqlParameter[] { new SqlParameter("@path", path) });

            HttpContext.Current.Cache.Remove("treecat");
            Session["treecat"] = null;


            this.Page.RegisterClientScriptBlock("close", "<script>parent.GetTree(" + treeid + ");parent.layer.closeAll(); </script>");

        }
    }
}
