/*
 * Holds only a form field and does not derive from Page, so it has no page behavior of its own.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using Newtonsoft.Json;
using Dotnet.Controls;

namespace Kbase
{
    public class test
    {
        protected HtmlForm form1;
    }
}
