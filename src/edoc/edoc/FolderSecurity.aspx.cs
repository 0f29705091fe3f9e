/*
 * Lists a folder's permission entries and opens FolderSecrityAdd in a popup to add more. treeid
 * and roletype come from the query string, and the add link appears only when roletype is given
 * and treeid is neither empty nor "0". Postbacks clear the same folder cache that the add page
 * clears. GetRightName turns the stored attribute code into a display label.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace edoc.edoc
{
    public partial class FolderSecurity : System.Web.UI.Page
    {
        public string treeid = "";
        public string roletype = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            treeid = Request.QueryString["treeid"];
            roletype = Request.QueryString["roletype"];
            // roletype is copied into hf_menuid on every request, postbacks included.
            hf_menuid.Value = roletype;
            if (!Page.IsPostBack)
            {
                if (roletype != null)
                {
                    hl_addright.Visible = true;
                    // The onclick argument is encoded for the single-quoted call. With NavigateUrl
                    // set to # and return false, the link opens the popup without navigating.
                    string url = "foldersecrityadd.aspx?treeid=" + treeid + "&roletype=" + Request.QueryString["roletype"];
                    hl_addright.NavigateUrl = "#";
                    hl_addright.Attributes.Add("onclick", "Pop('" + HttpUtility.JavaScriptStringEncode(url) + "', 700,550,'添加权限'); return false;");
                  
                }
                else
                {
                    hl_addright.Visible = false;
                    

                }
            }
            if (Page.IsPostBack)
            {
                Helper.Refresh("Sec_" + Request.QueryString["treeid"] + "_");
                Cache.Remove("edoc_foldersecurity");
            }
            // Runs after the first-load branch and overrides it, so a treeid that is empty or "0"
            // never shows the link.
            if (treeid == "" || treeid == "0")
            {
                hl_addright.Visible = false;
                
            }
        }
  
        /// <summary>
        /// Maps "0" to read, "1" to write and "2" to power user; any other code gives an empty
        /// string.
        /// </summary>
        public string GetRightName(object i)
        {
            if (i.ToString() == "0")
            {
                return "只读Read";
            }
            else if (i.ToString() == "1")
            {
                return "读写Write";
            }
            else if (i.ToString() == "2")
            {
                return "高级PowerUser";
            }
            return "";
        }      
    }
}
