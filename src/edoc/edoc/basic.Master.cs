/*
 * Master page that sends anyone outside the administrators role to ../deny.aspx on every load.
 */
using DNHelper;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace edoc.edoc
{
    public partial class basic : System.Web.UI.MasterPage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!UserHelper.IsInRole("administrators"))
            {
                this.Response.Redirect("../deny.aspx");
            }
        }


    }
}
