/*
 * Admin home page that shows the assembly version, the site's physical root folder and the company
 * name setting; the button writes the name back to the web config.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DNHelper;

namespace Kbase.admin
{
    public partial class Default : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {


            // Filled only on first load, so the posted-back company name reaches the click handler
            // unchanged.
            if (!this.Page.IsPostBack)
            {
                lt_copyright.Text = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

                lb_path.Text = Request.MapPath("~/");

                txt_companyname.Text = Helper.GetWebconfig("companyname");
            }

        }

        protected void btn_companyname_Click(object sender, EventArgs e)
        {
            Helper.UpdateWebconfig("companyname", txt_companyname.Text);
            Helper.Result(this, "操作成功");

        }

    }
}
