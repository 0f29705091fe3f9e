/*
 * Adds permission entries to kb_security for the folder given by treeid. Each name typed in
 * txt_user, separated by commas or semicolons, gets one if-not-exists insert using the
 * query-string roletype and the right chosen in rpt_roletype. All statements run as one batch,
 * after which the parent page reloads.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
namespace edoc.edoc
{
    public partial class FolderSecrityAdd : System.Web.UI.Page
    {
              
        protected void Page_Load(object sender, EventArgs e)
        {
            // Page_Load runs before the click handler, so on every postback the Sec_{treeid}_
            // refresh and the edoc_foldersecurity cache removal happen before the insert.
            if (Page.IsPostBack)
            {
                Helper.Refresh("Sec_" + Request.QueryString["treeid"] + "_");
                Cache.Remove("edoc_foldersecurity");
            }
        }

        protected void Add_Click(object sender, EventArgs e)
        {
            string sql = "";       
            // int.Parse throws on a missing or non-numeric treeid, in which case nothing is
            // inserted.
            int treeid = int.Parse(Request.QueryString["treeid"]);
            string roletype = Request.QueryString["roletype"] == null ? "" : Request.QueryString["roletype"].Replace("'", "''");
            string sectype = Request.QueryString["sectype"] == null ? "" : Request.QueryString["sectype"];
            string selright = rpt_roletype.SelectedItem.Value.Replace("'", "''");
            // Commas are turned into semicolons so that either separator splits; the empty pieces
            // from input like "a;;b;" are skipped below.
            string[] ss = txt_user.Text.Replace(",", ";").Split(';');
            foreach (string str in ss)
            {
                if (str != "")
                {                    
                     // The duplicate check includes attribute, so one name can hold several
                     // different rights on the same folder.
                     sql += "  if(not exists(select * from kb_security where (treeid='" + treeid.ToString() + "' and attribute='" + selright + "' and name='" + str.Replace("'", "''") + "' and roletype='" + roletype + "'   )))  begin";
                     sql += "  insert into kb_security(treeid,roletype,name,attribute) values ('" + treeid.ToString() + "' , '" + roletype + "','" + str.Replace("'", "''") + "' , '" + selright + "'  )  end";
                }
            }
            // Runs only when at least one name produced SQL; otherwise the dialog stays open.
            if (sql != "")
            {
                DBHelper.Instance.ExeNonquery(sql);
                Page.RegisterClientScriptBlock("abc", "<script>parent.location.reload();layer.closeAll();</script>");
            }
        }      
    }
}
