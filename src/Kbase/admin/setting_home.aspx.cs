/*
 * Edits the home page HTML stored in app_data/home.html through a text box and writes it back on
 * save.
 */
using System;
namespace Kbase.admin
{
    public class setting_home : System.Web.UI.Page
    {
        protected System.Web.UI.WebControls.TextBox txt_question;
        protected System.Web.UI.WebControls.Button btn_save;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                if (Session["data"] != null)
                {
                    txt_question.Text = Session["data"].ToString();
                }
                else
                {
                    txt_question.Text  = System.IO.File.ReadAllText(Server.MapPath("../app_data/home.html"));
                
                }
            }

        }
        protected void btn_save_Click(object sender, EventArgs e)
        {
            // Session["data"] is set before the write and cleared after it. If the write throws,
            // the session keeps the text, and the next first load shows it instead of the file.
            Session["data"] = txt_question.Text;
            System.IO.File.WriteAllText(Server.MapPath("../app_data/home.html"), txt_question.Text);
           Session["data"] = null;
            // The redirect makes the page reload from the saved file on a fresh request.
            Response.Redirect("setting_home.aspx");


        }
    }
}
