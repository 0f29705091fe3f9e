/*
 * Uploads a file from a dialog and inserts it into the TinyMCE editor of the parent page, then
 * closes the parent's layer dialogs. Most files are inserted as a link, while an .mp4 file is
 * inserted as a video player.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

using System.Web.UI.WebControls;

namespace news.admin
{
    public class UploadFile : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.FileUpload f;
        protected System.Web.UI.WebControls.Button btn_add;

        protected void Page_Load(object sender, EventArgs e)
        {

        }

        protected void btn_add_Click(object sender, EventArgs e)
        {
            if (f.HasFile)
            {

                // GetFileName strips any client folder path, so only the file name is shown as the
                // link text.
                string realName = System.IO.Path.GetFileName(f.PostedFile.FileName);
                string extName = System.IO.Path.GetExtension(f.FileName).ToLower();


                // The extension is lower-cased first, so .PDF and .pdf are checked alike, and a
                // refused type stops here with a message.
                if (!Helper.IsAllowedExt(extName))
                {

                    Helper.Result(this, "禁止上传" + extName +"类型的文件");
                    return;
                }



                string filename = AppHelper.SaveFile(f);


                string result = " <a href=\"" + filename + "\">" + HttpUtility.HtmlEncode(realName) + "</a>";


                string script;

                if (extName == ".mp4")
                {
                    result = "  <p><video autoplay=autoplay controls=controls width=\"300\" height=\"150\"><source src=" + filename + " /></video></p>";
                    // JavaScriptStringEncode lets the HTML sit inside the single-quoted script
                    // argument. The two branches differ only in the HTML they insert.
                    script = "parent.tinyMCE.execCommand('mceReplaceContent',false,'" + HttpUtility.JavaScriptStringEncode(result) + "'   )  ; parent.layer.closeAll();";

                }
                else
                {

                    script = "parent.tinyMCE.execCommand('mceReplaceContent',false,'" + HttpUtility.JavaScriptStringEncode(result) + "'   )  ; parent.layer.closeAll();";
                }

                this.Page.RegisterStartupScript("uploads", "<script>" + script + "</script>");

            }
        }
    }
}
