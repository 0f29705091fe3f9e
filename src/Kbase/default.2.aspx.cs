/*
 * Forwards every request for this page to kbase/default.aspx, resolved relative to the current
 * folder.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using Dotnet.Controls;

namespace Kbase
{
    public class _default : System.Web.UI.Page
    {
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Redirect ends the response here, so none of the page's own form is rendered.
            Response.Redirect("kbase/default.aspx");
        }
    }
}
