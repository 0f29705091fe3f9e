using DNHelper;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Kbase.admin
{
    public partial class Admin : System.Web.UI.MasterPage
    {
        public string apppath = AppHelper.GetAppPath();
        public int uid = 0;
        protected void Page_Load(object sender, EventArgs e)
        {
            CopyRight.Check(this.Page);
            uid = UserHelper.GetUserId;
            if (uid <= 0)
            {
                this.Response.Redirect("../login.aspx");
            }
        }

        /// <summary>
        /// Returns the active-menu class when the executing path starts with apppath + "admin/" +
        /// url, ignoring case. For example, apppath "/" and "Kb_article.aspx" match
        /// "/admin/Kb_article.aspx".
        /// </summary>
        public string GetCss(string url)
        {
            url = apppath + "admin/" + url;
            if (this.Request.CurrentExecutionFilePath.StartsWith(url, StringComparison.OrdinalIgnoreCase))
            {
                return "layui-this";
            }
            else
            {
                return "";
            }
        }
    }
}
