/*
 * Stores uploads under ../uploads/<year>/ in two modes. With a chunk value, a types=upload request
 * writes one posted part into a folder named by guid, using the chunk index as the file name. A
 * types=merge request appends those parts in index order into a file named by a fresh GUID,
 * deletes them and writes back the new file's relative path. Without chunk, SaveFile stores the
 * single posted file. GetChunkFolder gives both chunk steps the same folder, but each step reads
 * the current year itself, so upload and merge must fall in the same year.
 */
using System.Data;
using System.Web;
using System.Data.SqlClient;

using System.Net.Mail;
using System.IO;
using System.Web.Mail;
using System;
using System.Security.Cryptography;
using System.Web.UI.WebControls;
using System.Linq;
using System.Web.UI;

namespace Gallery.Gallery
{
    /// <summary>
    /// _upload 的摘要说明
    /// </summary>
    public class _uploadVideo : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            bool ischunked = Request["chunk"] != null;
            //大文件上传
            if (ischunked)
            {
                if (Request["types"] == "upload")
                {
                    if (Request.Form.AllKeys.Any(m => m == "chunk"))
                    {
                        int year = DateTime.Now.Year;
                        //取得chunk和chunks
                        int chunk = Convert.ToInt32(Request["chunk"]) ;
                        int chunks = Convert.ToInt32(Request["chunks"]);

                        //存放文件位置
                        string path = GetChunkFolder(Server.MapPath("../uploads/" + year + "/"), Request["guid"]) + Path.DirectorySeparatorChar;

                        //文件夹名，写入路径
                        string tempFolderPath = path + chunk ;

                        // GetDirectoryName of a path ending in a separator returns the guid folder
                        // itself, and CreateDirectory also creates a missing year folder.
                        if (!Directory.Exists(Path.GetDirectoryName(path)))
                        {
                            Directory.CreateDirectory(path);
                        }

                        // FileMode.Create replaces an existing part with the same index, so a
                        // resent chunk overwrites the earlier copy.
                        FileStream fs = new FileStream(tempFolderPath, FileMode.Create, FileAccess.Write);
                        //利用FileStream建一个以chunk为名的FileStream
                        BinaryWriter writer = new BinaryWriter(fs);

                        HttpPostedFile file = Request.Files[0];
                        Stream stream = file.InputStream;
                        BinaryReader r = new BinaryReader(stream);

                        writer.Write(r.ReadBytes((int)stream.Length));

                        r.Close();
                        stream.Close();
                        writer.Close();
                        fs.Close();

                        r.Dispose();
                        stream.Dispose();
                        writer.Dispose();
                        fs.Dispose();

                        // The extension only goes into the JSON reply and defaults to .mp4 when
                        // the part has none; a part named clip.mov gives f_ext .mov. The merge
                        // step takes its extension from fileName instead.
                        string ext = Path.GetExtension(file.FileName);
                        if (ext == "")
                            ext = ".mp4";
                        string re = "{\"chunked\" :\"true\",\"hasError\" :\"false\",\"f_ext\" :\"" + ext + "\" }";



                        HttpContext.Current.Response.Write(re);
                        ///搞定文件写入
                    }
                }
                //合并文件
                if (Request["types"] == "merge")
                {
                 
                        // Any failure in the merge, including the 400 errors for a bad extension
                        // or guid, is caught and answered with 0.
                        try
                        {
                            int year = DateTime.Now.Year;
                            string fileguid = Request["guid"];

                            //存放位置
                            string folderPath = Server.MapPath("../uploads/" + year + "/");

                            if (!Directory.Exists(Path.GetDirectoryName(folderPath)))
                            {
                                Directory.CreateDirectory(folderPath);
                            }

                            //文件夹名称
                            string tempFolderPath = GetChunkFolder(folderPath, fileguid);
                            //后续扩展名
                            string fileExt = Path.GetExtension(Request["fileName"]).ToLower();
                            // A rejected extension throws a 400 that the catch turns into 0; a
                            // missing fileName fails one line earlier, since ToLower on the null
                            // extension throws.
                            if (!Helper.IsAllowedExt(fileExt))
                            {
                                throw new HttpException(400, "Invalid extension");
                            }
                            //产生文件分块
                            string[] files = Directory.GetFiles(tempFolderPath);
                            //定义目标文件名称
                            string newFileName = Guid.NewGuid().ToString("N") + fileExt;
                            //定义目标文件
                            string newFilePath = Path.Combine(folderPath, newFileName);

                            FileStream fs = new FileStream(newFilePath, FileMode.Create);

                            // Parts are named by decimal index and share one folder, so shorter
                            // paths have fewer digits; sorting by length and then by text gives 0,
                            // 1, ..., 9, 10, 11 rather than 0, 1, 10, 11, 2.
                            foreach (string partFile in files.OrderBy(x => x.Length).ThenBy(x => x))
                            {

                                byte[] bytes = File.ReadAllBytes(partFile);

                                fs.Write(bytes, 0, bytes.Length);
                                bytes = null;
                                // Deleting each part once it is appended leaves the folder empty,
                                // which the non-recursive Directory.Delete below requires.
                                File.Delete(partFile);

                            }
                                   fs.Flush();
                            fs.Close();
                            Directory.Delete(tempFolderPath);
                            HttpContext.Current.Response.Write("../uploads/" + year + "/" + newFileName);
                        }
                        catch (Exception)
                        {
                            HttpContext.Current.Response.Write("0");
                        }
                    
                }
            }

                  //不是分块 则保存文件
            else SaveFile(Request.Files[0]);
        }

        /// <summary>
        /// Accepts guid only when it resolves to exactly one non-empty segment directly under
        /// baseFolder: abc gives base\abc, while null or empty (equal to base), a/b (contains a
        /// separator) and ..\x (outside base) throw a 400.
        /// </summary>
        private static string GetChunkFolder(string baseFolder, string guid)
        {
            string basePath = Path.GetFullPath(baseFolder);
            // The trailing separator makes the prefix test and the Substring offset start just
            // after the base folder, so a sibling folder such as baseX is not taken as being
            // inside base.
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                basePath += Path.DirectorySeparatorChar;
            string folder = Path.GetFullPath(Path.Combine(basePath, guid ?? ""));
            if (!folder.StartsWith(basePath, StringComparison.OrdinalIgnoreCase)
                || folder.Length == basePath.Length
                || folder.Substring(basePath.Length).IndexOfAny(new[] { '\\', '/' }) >= 0)
            {
                throw new HttpException(400, "Invalid guid");
            }
            return folder;
        }

        ///  <summary>
        /// 上传文件
        /// </summary>
        /// <param name="f">上传的文件</param>
        public void SaveFile(HttpPostedFile f)
        {
            int year = DateTime.Now.Year;
           
            string subPath = "../uploads/" + year + "/";
            //如果文件目录不存在 则创建
            if (!Directory.Exists(Server.MapPath(subPath))) Directory.CreateDirectory(Server.MapPath(subPath));
            //文件扩展名
            string fileExt = Path.GetExtension(f.FileName).ToLower();
            // A disallowed extension answers 0 and nothing is saved.
            if (!Helper.IsAllowedExt(fileExt))
            {
                HttpContext.Current.Response.Write("0");
                return;
            }
            //获取文件名或（包含后缀）
            string fileName = System.IO.Path.GetFileName(f.FileName).Replace("&", "").Replace("#", "").Replace("'", "").Trim();
            //文本文件大小
            int _fileSize = f.ContentLength;
            //转换单位
            string fileSize = (_fileSize / 1024.0).ToString("#.#");
            //文件mime类型
            string fileType = f.ContentType;
            //登录用户ID
         int userID = UserHelper.GetUserId;
            //登录用户名
            string userName = UserHelper.GetUserName;
            //文件新的名字
            string newFileName = Guid.NewGuid().ToString();
            //文件路径
            var filePath = subPath + newFileName + fileExt;
            //保存文件
            f.SaveAs(HttpContext.Current.Server.MapPath(filePath));

            // The saved name is a GUID in its default hyphenated form plus the lower-cased
            // extension, unlike the merge step's N format without hyphens.
            HttpContext.Current.Response.Write(filePath);

        }
    }
}
