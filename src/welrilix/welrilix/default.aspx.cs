using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.IO;
using System.Web.Configuration;

namespace welrilix.welrilix
{
    public class _default : Page
    {
        protected HtmlHead head1;
        protected PlaceHolder ph_user;
        protected Label lbl_user;
        protected PlaceHolder ph_unlogin;
        protected Label lbl_home;

        public int kid = 0;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (Request.QueryString["kid"] != null)
            {
                // A kid that is not numeric leaves kid at 0, because TryParse writes 0 when it
                // fails.
                int.TryParse(Request.QueryString["kid"], out kid);
            }


            CopyRight.Check(this.Page);




            // A user id above zero counts as signed in, and only then is the user name shown.
            if (UserHelper.GetUserId > 0)
            {
                ph_user.Visible = true;
                ph_unlogin.Visible = false;
                lbl_user.Text = UserHelper.GetUserName;

            }
            else
            {
                ph_user.Visible = false;
                ph_unlogin.Visible = true;

            }

            // The file is read on every request and placed in the label as raw HTML.
            lbl_home.Text = File.ReadAllText(Server.MapPath("~/app_data/home.html"));

        }
    }
   
}
