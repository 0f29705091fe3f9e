/*
 * Accepts one uploaded file and checks its extension against the allow_ext entry read from
 * ~/app_data/allow_ext.xml. It saves the file through AppHelper.SaveFile and writes back a small
 * object holding the saved path.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.IO;



/// <summary>
/// 单文件上传
/// </summary>
public class SimlpeUploadFile : System.Web.UI.Page
{
    protected HtmlForm form1;
    protected FileUpload f;
    protected Button Button1;

    protected void Page_Load(object sender, EventArgs e)
    {


    }
    protected void Button1_Click(object sender, EventArgs e)
    {

        if (!f.HasFile)
        {
            Helper.Result(this, "请选择文件");
            return;
        }
        string strFileName = System.IO.Path.GetFileName(f.PostedFile.FileName);
        // The extension is lowercased and keeps its dot, so Photo.JPG gives .jpg and list entries
        // need the dot too.
        string ext = System.IO.Path.GetExtension(f.FileName).ToLower();

         string allowExt = Helper.ReadConfigValue(Helper.ReadConfigXml("~/app_data/allow_ext.xml"), "allow_ext").ToString();
        if (!IsListedExt(allowExt, ext))
        {
            Helper.Result(this, "禁止上传" + ext + "类型的文件");
            return;
        }


        string savepath = AppHelper.SaveFile(f);

        
        // The keys are unquoted, so clients must read this as a JavaScript object literal rather
        // than strict JSON.
        string json = "{success:1, message:\"上传成功\", url:\"" + savepath + "\"}";

        Response.Write(json);







    }

    /// <summary>
    /// Looks for ext as a whole entry: a match counts only if it ends the list or is followed by a
    /// character that is neither a letter nor a digit, so .htm is not matched inside .html. For
    /// example, with list .jpg,.png and ext .png, the match is found at index 5, end is 9, which
    /// equals the length, so the result is true.
    /// </summary>
    private static bool IsListedExt(string list, string ext)
    {
        int i = list.IndexOf(ext, StringComparison.Ordinal);
        while (i >= 0)
        {
            int end = i + ext.Length;
            if (end >= list.Length || !char.IsLetterOrDigit(list[end]))
                return true;
            i = list.IndexOf(ext, i + 1, StringComparison.Ordinal);
        }
        return false;
    }



}
