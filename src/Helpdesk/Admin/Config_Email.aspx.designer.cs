namespace Helpdesk.Admin
{
    public partial class Config_Email
    {
        protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox cb_issendmail;

        protected global::System.Web.UI.WebControls.TextBox txt_username;

        protected global::System.Web.UI.WebControls.TextBox txt_pwd;

        protected global::System.Web.UI.WebControls.TextBox txt_smtp;

        protected global::System.Web.UI.WebControls.TextBox txt_mail;

        protected global::System.Web.UI.WebControls.TextBox txt_friendlyname;

        protected global::System.Web.UI.WebControls.TextBox txt_port;

        protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox cb_isssl;

        protected global::System.Web.UI.WebControls.TextBox txt_organizer;

        protected global::System.Web.UI.WebControls.TextBox txt_testemail;

        protected global::System.Web.UI.WebControls.Button test;

        protected global::System.Web.UI.WebControls.Button save;

        protected global::System.Web.UI.WebControls.LinkButton lb_switch;
    }
}
