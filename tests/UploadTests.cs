/*
 * Exercises every upload route of the site over HTTP and checks both the response and the file
 * written under Paths.Site. PostFile drives WebForms pages: it loads the page, copies its form
 * fields, names the clicked button and attaches the file. The handler tests post multipart or
 * form-encoded content directly. OnDisk maps each returned URL back to a disk path, so every test
 * can confirm the stored bytes. Each test also checks that some extensions are refused, and the
 * chunked video test checks that a guid cannot reach outside the upload folder.
 */
using System.Text;
using System.Text.RegularExpressions;

namespace Kbase.Tests;

public class UploadTests
{
    /// <summary>
    /// Both "/uploads/…" and "../uploads/…" answers map under Paths.Site, because every "../" and
    /// any leading slash are removed first. For example, "../uploads/a/b.mp4" becomes Paths.Site +
    /// "uploads/a/b.mp4".
    /// </summary>
    static string OnDisk(string url) => Path.Combine(Paths.Site, url.Replace("../", "").TrimStart('/'));

    /// <summary>
    /// The page is fetched first so the post carries its current form fields; without them the page
    /// would not accept the postback. The button field gets the value "x" only so the page sees
    /// that button as the one clicked.
    /// </summary>
    static async Task<string> PostFile(Web web, string page, string button, string fileField, string name, byte[] bytes)
    {
        await web.Get(page);
        var form = new MultipartFormDataContent();
        foreach (var kv in web.Fields()) form.Add(new StringContent(kv.Value), kv.Key);
        form.Add(new StringContent("x"), button);
        // A null name stands for "no file chosen": an empty part is still sent, with filename=""
        // written out in quotes, so the file field is present but empty.
        if (name != null) form.Add(new ByteArrayContent(bytes), fileField, name);
        else
        {
            var empty = new ByteArrayContent(Array.Empty<byte>());
            empty.Headers.ContentDisposition = new("form-data") { Name = "\"" + fileField + "\"", FileName = "\"\"" };
            form.Add(empty);
        }
        return await web.Post(page, form);
    }

    [Fact]
    public async Task SimpleUploadSavesAllowedFilesAndRefusesOthers()
    {
        var web = new Web();
        var html = await PostFile(web, "SimlpeUploadFile.aspx", "Button1", "f", "note.txt", Encoding.UTF8.GetBytes("简单上传"));
        // The saved URL is read from the `url:"…"` value that the page writes into its response
        // script.
        string url = Regex.Match(html, "url:\"([^\"]+)\"").Groups[1].Value;
        // The file keeps its .txt extension but gets a new word-character name inside a dated
        // folder of the form dddd-dd.
        Assert.Matches(@"^/uploads/\d{4}-\d\d/\w+\.txt$", url);
        Assert.Equal("简单上传", File.ReadAllText(OnDisk(url)));

        Assert.Contains("禁止上传.exe类型的文件", await PostFile(web, "SimlpeUploadFile.aspx", "Button1", "f", "tool.exe", new byte[] { 1 }));
        // ".tx" is refused even though it is a prefix of ".txt", so the allowed extensions must
        // match exactly.
        Assert.Contains("禁止上传.tx类型的文件", await PostFile(web, "SimlpeUploadFile.aspx", "Button1", "f", "odd.tx", new byte[] { 1 }));
        // The empty file part built by PostFile produces the page's "choose a file" message.
        Assert.Contains("请选择文件", await PostFile(web, "SimlpeUploadFile.aspx", "Button1", "f", null, null));
    }

    /// <summary>The markup that the editor page's script hands to the editor, as the browser reads the string.</summary>
    static string Inserted(string html) => System.Text.Json.JsonSerializer.Deserialize<string>("\"" + Regex.Match(html, "mceReplaceContent',false,'([^']*)'").Groups[1].Value + "\"");

    [Fact]
    public async Task EditorUploadHandsOnALinkOrAVideo()
    {
        var web = new Web();
        var html = Inserted(await PostFile(web, "admin/UploadFile.aspx", "btn_add", "f", "manual.pdf", new byte[] { 37, 80 }));
        // The link text keeps the name as uploaded, while the href points to the stored copy under
        // /uploads/.
        var link = Regex.Match(html, "<a href=\"(/uploads/[^\"]+\\.pdf)\">manual.pdf</a>");
        Assert.True(link.Success);
        Assert.True(File.Exists(OnDisk(link.Groups[1].Value)));
        // An apostrophe in the file name comes back HTML-encoded as &#39; in the link text once
        // the script string has been decoded.
        Assert.Matches("<a href=\"/uploads/[^\"]+\\.pdf\">it&#39;s.pdf</a>", Inserted(await PostFile(web, "admin/UploadFile.aspx", "btn_add", "f", "it's.pdf", new byte[] { 1 })));
        // An .mp4 upload is inserted as a video element with a source tag instead of a link.
        Assert.Matches("<video [^>]*><source src=/uploads/[^ ]+\\.mp4 />", Inserted(await PostFile(web, "admin/UploadFile.aspx", "btn_add", "f", "clip.mp4", new byte[] { 0 })));
        Assert.Contains("禁止上传.aspx类型的文件", await PostFile(web, "admin/UploadFile.aspx", "btn_add", "f", "x.aspx", new byte[] { 0 }));
    }

    [Fact]
    public async Task ApiUploadAnswersJsonOrNothingForAForbiddenExtension()
    {
        var web = new Web();
        var json = await web.Post("api/Upload.ashx", new MultipartFormDataContent { { new ByteArrayContent(new byte[] { 7, 8 }), "file", "Photo.PNG" } });
        // The answer gives the extension in lower case, the original name, and the stored path,
        // which is captured to check the bytes.
        var m = Regex.Match(json, "\\{\"ext\":\"\\.png\",\"name\":\"Photo.PNG\",\"path\":\"(/uploads/[^\"]+)\"\\}");
        Assert.True(m.Success, json);
        Assert.Equal(new byte[] { 7, 8 }, File.ReadAllBytes(OnDisk(m.Groups[1].Value)));
        // A refused extension returns an empty JSON object rather than an error status; ".pn" on
        // the next line shows this also holds for a near miss.
        Assert.Equal("{}", await web.Post("api/Upload.ashx", new MultipartFormDataContent { { new ByteArrayContent(new byte[] { 1 }), "file", "run.sh" } }));
        Assert.Equal("{}", await web.Post("api/Upload.ashx", new MultipartFormDataContent { { new ByteArrayContent(new byte[] { 1 }), "file", "Photo.pn" } }));
    }

    /// <summary>
    /// Builds the request for one chunk: the "upload" action, the zero-based chunk index, the total
    /// count, the guid that groups the chunks, and the chunk bytes.
    /// </summary>
    static MultipartFormDataContent Chunk(string guid, int chunk, int chunks, byte[] bytes) => new()
    {
        { new StringContent("upload"), "types" }, { new StringContent(chunk.ToString()), "chunk" }, { new StringContent(chunks.ToString()), "chunks" },
        { new StringContent(guid), "guid" }, { new ByteArrayContent(bytes), "file", "blob" }
    };

    [Fact]
    public async Task VideosAreSavedWholeOrInChunksJoinedInOrderAndAGuidMayNotLeaveTheFolder()
    {
        var web = new Web();
        string whole = await web.Post("gallery/_uploadVideo.ashx", new MultipartFormDataContent { { new ByteArrayContent(new byte[] { 5 }), "file", "v.mp4" } });
        // A whole upload answers with a relative "../uploads/" path, a four-digit folder and a
        // guid-style name that keeps .mp4.
        Assert.Matches(@"^\.\./uploads/\d{4}/[0-9a-f-]+\.mp4$", whole);
        Assert.True(File.Exists(OnDisk(whole)));
        Assert.Equal("0", await web.Post("gallery/_uploadVideo.ashx", new MultipartFormDataContent { { new ByteArrayContent(new byte[] { 5 }), "file", "v.aspx" } }));

        string guid = Guid.NewGuid().ToString("N");
        // Chunk i holds the text "<i>", so the joined file shows the order in which the chunks
        // were put together.
        var parts = Enumerable.Range(0, 11).Select(i => Encoding.ASCII.GetBytes($"<{i}>")).ToArray();
        // Chunks are sent out of order and chunk 2 is sent twice; "<10>" goes first yet must end
        // up last, so the join follows the numeric index rather than arrival or string order.
        foreach (int i in new[] { 10, 2, 2, 0, 1, 3, 4, 5, 6, 7, 8, 9 })
            Assert.Contains("\"chunked\" :\"true\"", await web.Post("gallery/_uploadVideo.ashx", Chunk(guid, i, 11, parts[i])));
        var merge = new FormUrlEncodedContent(new Dictionary<string, string> { ["types"] = "merge", ["chunk"] = "0", ["guid"] = guid, ["fileName"] = "movie.mp4" });
        string joined = await web.Post("gallery/_uploadVideo.ashx", merge);
        Assert.EndsWith(".mp4", joined);
        // The expected text is "<0><1>…<10>", which proves each index appears once and in order.
        Assert.Equal(string.Concat(Enumerable.Range(0, 11).Select(i => $"<{i}>")), File.ReadAllText(OnDisk(joined)));

        // A guid containing "../" must be rejected with a non-OK status, and no "escape" folder
        // may appear beside the uploads.
        await web.Post("gallery/_uploadVideo.ashx", Chunk("../escape", 0, 1, new byte[] { 1 }));
        Assert.NotEqual(System.Net.HttpStatusCode.OK, web.Status);
        Assert.False(Directory.Exists(Path.Combine(Paths.Site, "uploads", "escape")));
        var badMerge = new FormUrlEncodedContent(new Dictionary<string, string> { ["types"] = "merge", ["chunk"] = "0", ["guid"] = "..", ["fileName"] = "x.mp4" });
        Assert.Equal("0", await web.Post("gallery/_uploadVideo.ashx", badMerge));
        // A chunk is stored under the valid guid again, so the merge below has something to join
        // and fails only because of the .aspx file name.
        await web.Post("gallery/_uploadVideo.ashx", Chunk(guid, 0, 1, new byte[] { 1 }));
        var pageMerge = new FormUrlEncodedContent(new Dictionary<string, string> { ["types"] = "merge", ["chunk"] = "0", ["guid"] = guid, ["fileName"] = "x.aspx" });
        Assert.Equal("0", await web.Post("gallery/_uploadVideo.ashx", pageMerge));
    }

    [Fact]
    public async Task Base64PicturesAndSvgTextAreSaved()
    {
        var web = new Web();
        var jpg = new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 };
        // The data-URL prefix is stripped and the rest is decoded, so the file on disk must equal
        // the original four bytes.
        string saved = await web.Post("m/ajax/save.aspx", new FormUrlEncodedContent(new Dictionary<string, string> { ["base64"] = "data:image/jpeg;base64," + Convert.ToBase64String(jpg) }));
        Assert.Equal(jpg, File.ReadAllBytes(OnDisk(saved)));

        string fm = await web.Post("m/ajax/save_fm.aspx", new FormUrlEncodedContent(new Dictionary<string, string> { ["base64"] = "data:image/jpeg;base64," + Convert.ToBase64String(jpg) }));
        // save_fm names the picture with six word characters in a dddd-dd folder.
        Assert.Matches(@"^/uploads/\d{4}-\d\d/\w{6}\.jpg$", fm);
        string svg = "<svg xmlns=\"http://www.w3.org/2000/svg\"/>";
        // With ext ".svg" the base64 field carries raw SVG text; p=abs makes the page answer with
        // the absolute disk path instead of a site URL.
        string abs = await web.Post("m/ajax/save_fm.aspx", new FormUrlEncodedContent(new Dictionary<string, string> { ["base64"] = svg, ["ext"] = ".svg", ["p"] = "abs" }));
        Assert.StartsWith(Path.Combine(Paths.Site, "uploads"), abs);
        Assert.Equal(svg, File.ReadAllText(abs));
        // SVG text containing a script element is not saved, and the answer is empty.
        Assert.Equal("", await web.Post("m/ajax/save_fm.aspx", new FormUrlEncodedContent(new Dictionary<string, string> { ["base64"] = "<svg xmlns=\"http://www.w3.org/2000/svg\"><script>var n = 1;</script></svg>", ["ext"] = ".svg" })));
    }
}
