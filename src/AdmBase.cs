using DNHelper;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public class AdmBase : System.Web.UI.Page
{
    public void Page_Init() {
        if (!UserHelper.IsInRole("administrators")) {
            Response.Redirect("../deny.aspx");
        }
        CopyRight.Check(this.Page);
    }
}
