namespace edoc.edoc
{
    public partial class FolderSecrityAdd
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.RadioButtonList rpt_roletype;
        protected global::System.Web.UI.WebControls.TextBox txt_user;
        protected global::System.Web.UI.WebControls.CheckBox cb_allowsub;
        protected global::System.Web.UI.WebControls.LinkButton Add;
    }
}
