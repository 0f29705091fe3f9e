/*
 * Emails feedback typed on the page to the address held in the "sendto" setting.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace Kbase.kbase
{
    public partial class feedback : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }

        protected void txt_submits_Click(object sender, EventArgs e)
        {


            string sendto = Helper.GetWebconfig("sendto");
            // The subject is the kid query value in brackets followed by the typed title, and the
            // body is the contents box.
            Helper.Sendmail(sendto, "[知识库反馈 "+ Request.QueryString["kid"] +"]"+ txt_title.Text  , txt_contents.Text);

            Helper.Result(this, "系统已经发送邮件通知");
        }
    }
}
