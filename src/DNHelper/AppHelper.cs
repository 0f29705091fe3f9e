/*
 * Builds the site's application root path and stores uploaded files and resized pictures beneath
 * it. Both save paths get a URL from NewFileUrl, which creates a monthly folder and a
 * time-stamped, randomized file name. They then map that URL to a disk path to write the file. The
 * URL is returned, not the disk path, and a current HTTP request is required throughout.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Web;

namespace DNHelper
{
    /// <summary>
    /// 站点路径与上传文件保存
    /// </summary>
    public class AppHelper
    {
        /// <summary>
        /// 站点根路径，以 / 结尾
        /// </summary>
        public static string GetAppPath()
        {
            string path = HttpContext.Current.Request.ApplicationPath;
            // A site at the server root has ApplicationPath "/", which stays as it is; /kb becomes
            // /kb/.
            return path.EndsWith("/") ? path : path + "/";
        }

        private static string NewFileUrl(string ext)
        {
            // The folder name follows the yyyy-MM pattern, so it changes monthly; CreateDirectory
            // does nothing when the folder already exists.
            string folder = GetAppPath() + "uploads/" + DateTime.Now.ToString("yyyy-MM") + "/";
            Directory.CreateDirectory(HttpContext.Current.Server.MapPath(folder));
            // The name is a second-resolution timestamp plus the first eight hex digits of a new
            // GUID, so two uploads in the same second still differ. The extension is lower-cased
            // and may be empty.
            return folder + DateTime.Now.ToString("yyyyMMddHHmmss") + Guid.NewGuid().ToString("N").Substring(0, 8) + ext.ToLower();
        }

        /// <summary>
        /// 保存上传文件到 uploads/年-月/，返回地址
        /// </summary>
        public static string SaveFile(HttpPostedFile file)
        {
            // The extension comes from the file name the client sent.
            string url = NewFileUrl(Path.GetExtension(file.FileName));
            file.SaveAs(HttpContext.Current.Server.MapPath(url));
            return url;
        }

        public static string SaveFile(System.Web.UI.WebControls.FileUpload file)
        {
            return SaveFile(file.PostedFile);
        }

        public static string SavePicture(System.Web.UI.WebControls.FileUpload file, int maxWidth, int maxHeight)
        {
            return SavePicture(file.PostedFile, maxWidth, maxHeight);
        }

        /// <summary>
        /// 保存图片，超过 maxWidth × maxHeight 时按比例缩小，返回地址
        /// </summary>
        public static string SavePicture(HttpPostedFile file, int maxWidth, int maxHeight)
        {
            using (Image img = Image.FromStream(file.InputStream))
            {
                // The scale is the smaller of the two ratios, capped at 1 so pictures are only
                // ever shrunk: 2000×1000 with an 800×800 limit gives min(0.4, 0.8) = 0.4, that is
                // 800×400.
                double scale = System.Math.Min(1.0, System.Math.Min((double)maxWidth / img.Width, (double)maxHeight / img.Height));
                string ext = Path.GetExtension(file.FileName);
                // A picture without an extension is saved as .jpg.
                string url = NewFileUrl(ext == "" ? ".jpg" : ext);
                // Each side is kept at least 1 pixel, since truncating the scaled size of a very
                // thin picture could give 0.
                using (Bitmap bmp = new Bitmap(img, System.Math.Max(1, (int)(img.Width * scale)), System.Math.Max(1, (int)(img.Height * scale))))
                {
                    // The format follows the lower-cased extension; any extension other than png,
                    // gif or bmp is written as JPEG.
                    bmp.Save(HttpContext.Current.Server.MapPath(url), url.EndsWith(".png") ? ImageFormat.Png : url.EndsWith(".gif") ? ImageFormat.Gif : url.EndsWith(".bmp") ? ImageFormat.Bmp : ImageFormat.Jpeg);
                }
                return url;
            }
        }
    }
}
