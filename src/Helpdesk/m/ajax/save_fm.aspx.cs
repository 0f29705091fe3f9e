/*
 * Saves an image posted as text into the monthly uploads folder and writes its path back as the
 * response. The "ext" value chooses the branch. ".svg" text is stored only if processSvg accepts
 * it. Anything else is treated as a data URL whose base64 part processImg decodes into a .jpg.
 * With p=abs the physical server path is written instead of the virtual one, and an empty response
 * means nothing was saved.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;


namespace helpdesk.m.ajax
{
    public partial class save_fm : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {


            string base64 = Request["base64"] ?? "";
            string ext = Request["ext"] ?? "";
            string t = Request["p"] ?? "";


            // The match is exact and case-sensitive, so ".SVG" takes the image branch.
            if (ext==".svg")
            {
                string r= processSvg(base64);
                // A rejected SVG returns "", which is written as is rather than being mapped to a
                // physical path.
                if (t== "abs" && r != "")
                {
                    Response.Write(HttpContext.Current.Server.MapPath(r));
                } else
                {
                    Response.Write( r);
                } 


            } else
            {
                // Only text with a comma is handled; Split(',')[1] keeps what follows the first
                // comma, so "data:...;base64,AAAA" gives "AAAA".
                if (base64.Contains(","))
                {
                    base64 = base64.Split(',')[1];
                    string re = processImg(base64);
                    if (t == "abs")
                    {
                        Response.Write(HttpContext.Current.Server.MapPath(re));
                    }
                    else
                    {
                        Response.Write(re);
                    }

                }
                else { Response.Write(""); }
            }





        }


        /// <summary>
        /// Decodes the base64 text and writes the bytes under uploads/ plus the current year-month
        /// folder, returning the virtual path. The extension is always .jpg whatever the real
        /// format, and invalid base64 makes Convert.FromBase64String throw.
        /// </summary>
        public string  processImg(string imgdata)
        {

            string folderPath = AppHelper.GetAppPath() + "uploads/" + DateTime.Now.ToString("yyyy-MM") + "/";
            string path = HttpContext.Current.Server.MapPath(folderPath);

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            byte[] imgDataByteArray = Convert.FromBase64String(imgdata);
            // The name is the first six characters of a GUID, and FileMode.CreateNew throws rather
            // than overwrite if that name already exists.
            string fileName = Guid.NewGuid().ToString().Substring(0, 6) + ".jpg";
            string retPath = folderPath + fileName;

            using (FileStream fs = new FileStream(base.Server.MapPath(retPath), FileMode.CreateNew))
            {
                fs.Write(imgDataByteArray, 0, imgDataByteArray.Length);
                fs.Flush();
            }
            return retPath;

        }

        /// <summary>
        /// Returns "" when the text is not well-formed XML, its root is not svg, or any element or
        /// attribute fails the check. Otherwise it saves the text unchanged and returns its virtual
        /// path.
        /// </summary>
        public string processSvg(string imgdata){

            string folderPath = AppHelper.GetAppPath() + "uploads/" + DateTime.Now.ToString("yyyy-MM") + "/";
            string path = HttpContext.Current.Server.MapPath(folderPath);

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            // 只保存不含脚本的 svg：根元素为 svg，无 script、foreignObject、on 事件属性和 javascript: 地址
            XmlDocument doc = new XmlDocument();
            // With a null resolver, LoadXml does not fetch external DTDs or entities.
            doc.XmlResolver = null;
            try
            {
                doc.LoadXml(imgdata);
            }
            catch (XmlException)
            {
                return "";
            }
            // The root test uses LocalName, so a namespace prefix on the svg element is allowed.
            if (doc.DocumentElement.LocalName != "svg")
            {
                return "";
            }
            // The XPath selects every element and every attribute in the document.
            foreach (XmlNode n in doc.SelectNodes("//* | //@*"))
            {
                string name = n.LocalName.ToLower();
                // Names are compared in lower case, so "foreignObject" and "onLoad" match.
                // Whitespace is stripped before the value test, so "java script:" still matches.
                // Element values are null and fall back to "".
                if (name == "script" || name == "foreignobject" || n is XmlAttribute && name.StartsWith("on") || Regex.Replace(n.Value ?? "", @"\s", "").ToLower().Contains("javascript:"))
                {
                    return "";
                }
            }

            string fileName = Guid.NewGuid().ToString().Substring(0, 6) + ".svg";
            string retPath = folderPath + fileName;

            using (StreamWriter w = new StreamWriter(new FileStream(Server.MapPath(retPath), FileMode.CreateNew)))
            {
                // The original posted text is written, not a re-serialized copy of doc.
                w.Write(imgdata);
            }

            return retPath;


        }
    }
}
