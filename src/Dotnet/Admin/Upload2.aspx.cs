/*
 * Crops the image named in Session["orginFile"] to a rectangle posted as x1, y1, x2 and y2. The
 * crop goes to a temp file, and MakeSLT shrinks that file to a 200 by 200 JPEG in a monthly
 * uploads folder. With self=1 in the query string, the thumbnail path is stored as the current
 * user's avtor value. Otherwise a script hands both paths to the opener window's ResetImg and
 * closes this window.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Drawing;
using System.Drawing.Imaging;
using System.Web.UI.WebControls;

namespace Dotnet.Admin
{
    public class Upload2 : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected System.Web.UI.HtmlControls.HtmlForm cropForm;
        protected System.Web.UI.WebControls.Label imgsmall;
        protected System.Web.UI.WebControls.Label imgbig;
        protected System.Web.UI.WebControls.Button Button1;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Request.IsAuthenticated)
            {

                Response.Redirect("../login.aspx");
            }
        }

        protected void Button1_Click(object sender, EventArgs e)
        {


            // Coordinates arrive as decimal text, and Convert.ToInt32 rounds them to the nearest
            // integer with halves going to the even neighbour, so 10.5 becomes 10 and 11.5 becomes
            // 12.
            int x1 = Convert.ToInt32(float.Parse(Request.Form["x1"]));
            int x2 = Convert.ToInt32(float.Parse(Request.Form["x2"]));
            int y1 = Convert.ToInt32(float.Parse(Request.Form["y1"]));
            int y2 = Convert.ToInt32(float.Parse(Request.Form["y2"]));

            if (Session["orginFile"] == null)
            {

                return;
            }

            // There is one folder per month, stamped yyyy-MM, and it is created the first time a
            // crop is saved in that month.
            string fullpath = AppHelper.GetAppPath() + "uploads/" + DateTime.Now.ToString("yyyy-MM") + "/";

            if (!System.IO.Directory.Exists(Server.MapPath(fullpath)))
            {
                System.IO.Directory.CreateDirectory(Server.MapPath(fullpath));
            }



            // The id is twenty-two characters: a fourteen-digit time stamp down to the second plus
            // eight hex digits from a new GUID, so two crops in the same second still get
            // different names.
            string fileId = DateTime.Now.ToString("yyyyMMddHHmmss") + Guid.NewGuid().ToString("N").Substring(0, 8);

            string yuanFileName = AppHelper.GetAppPath() + "temp/T" +fileId + ".jpg";
            string saveFileName = fullpath + "S" + fileId + ".jpg";



            Bitmap orginFile = new Bitmap(Server.MapPath(Session["orginFile"].ToString()));


            // The crop size is the difference of the corners. For example, x1=10, x2=110, y1=20,
            // y2=70 gives a 100 by 50 bitmap whose pixel (0,0) is copied from (10,20) of the
            // source.
            Bitmap newOrginFile = new Bitmap(x2 - x1, y2 - y1);

            for (int i = 0; i < x2 - x1; i++)
            {
                for (int j = 0; j < y2 - y1; j++)
                {
                    newOrginFile.SetPixel(i, j, orginFile.GetPixel(x1 + i, y1 + j));
                }
            
            }

            // The temp file has a .jpg name but is written in BMP format, and MakeSLT loads it by
            // its content. Both bitmaps are disposed here so neither file stays open.
            newOrginFile.Save(Server.MapPath(yuanFileName), System.Drawing.Imaging.ImageFormat.Bmp);
            newOrginFile.Dispose();
            orginFile.Dispose();




            //第一个参数： 原始图片路径和文件名
            //第二个参数： 生成的图片的路径和文件名
            MakeSLT(Server.MapPath(yuanFileName), Server.MapPath(saveFileName));

            // In both branches saveFileName is the application-relative path, not the mapped disk
            // path.
            if (Request.QueryString["self"] == "1")
            {

                System.Data.SqlClient.SqlParameter[] parameters = {
                        new System.Data.SqlClient.SqlParameter("@avtor", saveFileName),
                        new System.Data.SqlClient.SqlParameter("@uid", UserHelper.GetUserId)
                                      };
                DBHelper.Instance.ExeNonquery(" update users_users set avtor=@avtor where uid=@uid", parameters);


                Helper.Result(this, "操作成功，请退出重新登录后生效");
            }
            else
            {

                this.Page.RegisterClientScriptBlock("ok", "<script>window.opener.ResetImg('" +saveFileName + "','" +Session["orginFile"].ToString()+ "');  window.close();</script>");
            }


            

        }


        /// <summary>
        /// Loads the image at oldImagePath and scales it to exactly 200 by 200 pixels, whatever its
        /// aspect ratio. It saves the result at newImagePath through the encoder whose MIME type is
        /// image/jpeg, at quality 100.
        /// </summary>
        private void MakeSLT(string oldImagePath, string newImagePath)
        {
            int width = 200;
            int height = 200;
            int Quality = 100;
            System.Drawing.Image im = System.Drawing.Image.FromFile(oldImagePath);

            System.Drawing.Image im_small = im.GetThumbnailImage(width, height, new System.Drawing.Image.GetThumbnailImageAbort(ThumbnailCallback), System.IntPtr.Zero);
            //保存缩略图

            System.Drawing.Bitmap map = new Bitmap(im_small);

            System.Drawing.Imaging.ImageCodecInfo[] eninfo = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders();
            System.Drawing.Imaging.ImageCodecInfo jpegICIinfo = null;
            foreach (System.Drawing.Imaging.ImageCodecInfo ICIinfo in eninfo)
            {
                if (ICIinfo.MimeType == "image/jpeg")
                    jpegICIinfo = ICIinfo;
            }

            System.Drawing.Imaging.EncoderParameters eninfopara;
            eninfopara = new System.Drawing.Imaging.EncoderParameters();

            eninfopara.Param[0] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, Quality);

            map.Save(newImagePath, jpegICIinfo, eninfopara);
            map.Dispose();
            im_small.Dispose();
            im.Dispose();

        }

        /// <summary>
        /// Abort callback that GetThumbnailImage requires in MakeSLT.
        /// </summary>
        public bool ThumbnailCallback()
        {
            return true;
        }
    }
}
