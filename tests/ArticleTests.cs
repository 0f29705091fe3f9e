/*
 * Exercises the knowledge-base articles end to end over HTTP. It covers adding, editing, moving
 * and deleting the three article types through the ajax News endpoint, the admin list and category
 * tree, and the public detail, search and listing pages. It also covers feedback mail, the
 * draft-and-audit flow for page edits, and editor picture uploads. Categories and pages are
 * inserted straight into the tables so each test has its own. Articles go through the endpoint,
 * whose reply body is the new id. Checks read the HTML or JSON replies and the rows the requests
 * changed.
 */
using System.Text.Json;
using System.Text.RegularExpressions;

namespace Kbase.Tests;

public class ArticleTests
{
    /// <summary>
    /// Builds a url-encoded body from name/value pairs. A repeated name makes ToDictionary throw
    /// ArgumentException.
    /// </summary>
    static FormUrlEncodedContent Form(params (string, string)[] f) => new(f.ToDictionary(x => x.Item1, x => x.Item2));

    /// <summary>
    /// Title and content are escaped with Uri.EscapeDataString before the form encodes them again,
    /// so the endpoint must undo both layers. The '+' and '%' in the first test's data check that
    /// it does. long.Parse throws if the reply is not a number.
    /// </summary>
    static async Task<long> Add(Web web, string t, string title, long catid, string cnt) =>
        long.Parse(await web.Post("admin/ajax/News.aspx", Form(("t", t), ("title", Uri.EscapeDataString(title)), ("catid", catid.ToString()), ("cnt", Uri.EscapeDataString(cnt)))));

    /// <summary>
    /// path can only be set after the insert because it contains the new id: id 7 gives '.1.7.'.
    /// The new row's id is taken as max(id), so it must be the latest row.
    /// </summary>
    static long NewCategory(string name)
    {
        Db.Exec("insert into kb_cat(catname,pid,orderid,catid) values(@n,1,50,1)", ("@n", name));
        long id = (long)Db.Scalar("select max(id) from kb_cat");
        Db.Exec("update kb_cat set path='.1.' || id || '.' where id=@i", ("@i", id));
        return id;
    }

    [Fact]
    public async Task ArticlesOfEachTypeAreAddedEditedAndDeletedThroughNews()
    {
        var web = await Web.SignIn();
        long cat = NewCategory("文章目录");
        long md = await Add(web, "add", "说明 A+B", cat, "# 标题\n内容 100%");
        long doc = await Add(web, "adddoc", "富文本", cat, "<p>段落</p>");
        long sheet = await Add(web, "addsheet", "表格", cat, "[[\"a\",\"b\"]]");
        // Ordering by id in the subquery makes group_concat list the types in the order the three
        // articles were added.
        Assert.Equal("markdown|richtext|sheet", Db.Scalar("select group_concat(types,'|') from (select types from kb_news where id in (@a,@b,@c) order by id)", ("@a", md), ("@b", doc), ("@c", sheet)));
        Assert.Equal((double)md, Convert.ToDouble(Db.Scalar("select orderid from kb_news where id=@a", ("@a", md))));

        var list = await web.Get("admin/Kb_article.aspx");
        // Each article type must link to its own editor page.
        Assert.Contains($"href=\"Kb_Article_New.aspx?id={md}\">说明 A+B", list);
        Assert.Contains($"href=\"Kb_Doc_New.aspx?id={doc}\">富文本", list);
        Assert.Contains($"href=\"Kb_sheet_New.aspx?id={sheet}\">表格", list);

        // The editor page HTML-encodes the stored markdown, so it is decoded before looking for
        // the raw text, newline included.
        Assert.Contains("# 标题\n内容 100%", WebUtilityDecode(await web.Get($"admin/Kb_Article_New.aspx?id={md}")));
        Assert.Contains("value=\"说明 A+B\"", web.Html);
        // Rich text must appear escaped in the editor page, not as live markup.
        Assert.Contains("&lt;p&gt;段落&lt;/p&gt;", await web.Get($"admin/Kb_Doc_New.aspx?id={doc}"));
        Assert.Contains("GetSheet.aspx?id=" + sheet, await web.Get($"admin/Kb_sheet_New.aspx?id={sheet}"));
        // GetSheet must return the stored JSON exactly as added.
        Assert.Equal("[[\"a\",\"b\"]]", await web.Get($"admin/ajax/GetSheet.aspx?id={sheet}"));

        // Unlike Add, the update sends values without the extra escaping and moves the article to
        // category 2.
        await web.Post("admin/ajax/News.aspx", Form(("t", "update"), ("id", md.ToString()), ("title", "新标题"), ("catid", "2"), ("cnt", "新内容")));
        Assert.Equal("新标题|新内容|2", Db.Scalar("select title || '|' || contents || '|' || catid from kb_news where id=@a", ("@a", md)));
        await web.Post("admin/ajax/News.aspx", Form(("t", "delsheet"), ("id", sheet.ToString())));
        // delsheet only flags the row: isdeleted becomes 1 and the row stays.
        Assert.Equal(1L, Db.Scalar("select isdeleted from kb_news where id=@c", ("@c", sheet)));
        // A new, signed-out client asking for the deleted sheet gets an empty body.
        Assert.Equal("", await new Web().Get($"admin/ajax/GetSheet.aspx?id={sheet}"));
        // The trailing quote after the id stops a longer id that starts with the same digits from
        // matching, such as 123 when the sheet is 12.
        Assert.DoesNotContain($"id={sheet}\"", await web.Get("admin/Kb_article.aspx"));

        var visitor = new Web();
        await visitor.Post("admin/ajax/News.aspx", Form(("t", "add"), ("title", "x"), ("catid", "2"), ("cnt", "y")));
        // A visitor's add must get an empty reply.
        Assert.Equal("", visitor.Html);
    }

    static string WebUtilityDecode(string s) => System.Net.WebUtility.HtmlDecode(s);

    [Fact]
    public async Task ArticleListFiltersByCategoryAndMovesTickedOnes()
    {
        var web = await Web.SignIn();
        long from = NewCategory("来源"), to = NewCategory("目标");
        // b goes to category 2, not `from`, so the category filter below has something to leave
        // out.
        long a = await Add(web, "add", "甲文", from, "x"), b = await Add(web, "add", "乙文", 2, "y");
        await web.Get("admin/Kb_article.aspx");
        // Setting __EVENTTARGET to the dropdown's posted name makes the postback look like one
        // raised by the dropdown itself, with no button pressed.
        await web.Submit(null, new() { ["__EVENTTARGET"] = web.Name("ddl_cat"), [web.Name("ddl_cat")] = from.ToString() });
        Assert.Contains("甲文", web.Html);
        Assert.DoesNotContain("乙文", web.Html);

        // hf_ids carries the ticked ids separated by commas. b is ticked even though the filter
        // hides it, and both must end up in `to`.
        await web.Submit(web.Name("btn_move"), new() { ["hf_ids"] = $"{a},{b}", [web.Name("ddl_cat2")] = to.ToString() });
        Assert.Equal(2L, Db.Scalar("select count(*) from kb_news where catid=@t and id in (@a,@b)", ("@t", to), ("@a", a), ("@b", b)));

        // Once moved, `a` is in `to`, yet the category dropdown must still offer `from`. Choosing
        // it there moves the single article back.
        await web.Get($"admin/SelectCat.aspx?id={a}");
        Assert.Contains($"value=\"{from}\"", web.Html);
        await web.Submit(web.Name("btn_add"), new() { [web.Name("ddl_parent_cat")] = from.ToString() });
        Assert.Contains("移动成功", web.Html);
        Assert.Equal(from, Db.Scalar("select catid from kb_news where id=@a", ("@a", a)));
    }

    [Fact]
    public async Task AdminMasterPagesRenderForUsersAndSendVisitorsToLogin()
    {
        var visitor = new Web();
        await visitor.Get("admin/Done.aspx", follow: false);
        Assert.Equal(Web.Root + "login.aspx", visitor.Location);

        // A name with a quote and a backslash checks that TreeJson escapes its strings. Otherwise
        // JsonDocument.Parse fails or the name comes back altered.
        NewCategory("3\" 屏幕\\配件");
        var web = await Web.SignIn();
        var mgr = await web.Get("admin/Kb_Mgr.aspx");
        // Only the current page's menu item carries the layui-this class; the others get an empty
        // class.
        Assert.Contains("<li class=\"layui-this\"><a href=\"Kb_Mgr.aspx\">", mgr);
        Assert.Contains("<li class=\"\"><a href=\"Kb_article.aspx\">", mgr);

        var tree = JsonDocument.Parse(await web.Get("admin/TreeJson.aspx")).RootElement;
        // Node texts are a name followed by '【', so StartsWith matches whatever comes after. The
        // test expects a root starting with "产品手册" with a child "入门".
        var root = tree.EnumerateArray().First(n => n.GetProperty("text").GetString().StartsWith("产品手册"));
        Assert.Contains(root.GetProperty("nodes").EnumerateArray(), n => n.GetProperty("text").GetString().StartsWith("入门【"));
        Assert.Contains(root.GetProperty("nodes").EnumerateArray(), n => n.GetProperty("text").GetString().StartsWith("3\" 屏幕\\配件【"));
    }

    [Fact]
    public async Task ReadersSeeDetailsCountClicksAndSearchApprovedArticles()
    {
        var admin = await Web.SignIn();
        long shown = await Add(admin, "add", "可见文章", 2, "独特词汇 甲");
        long hidden = await Add(admin, "add", "未审文章", 2, "独特词汇 乙");
        // Clearing ispass directly marks the article as not approved, without going through the
        // audit pages.
        Db.Exec("update kb_news set ispass=0 where id=@h", ("@h", hidden));

        var web = new Web();
        var d = JsonDocument.Parse(await web.Get($"data/detail.aspx?kid={shown}")).RootElement;
        Assert.Equal("可见文章", d.GetProperty("title").GetString());
        Assert.Equal("独特词汇 甲", d.GetProperty("contents").GetString());
        // The date must be the year, two-digit month and day with Chinese markers, then hours and
        // minutes.
        Assert.Matches(@"^\d{4}年\d\d月\d\d日 \d\d:\d\d$", d.GetProperty("dt").GetString());
        await web.Get($"data/detail.aspx?kid={shown}");
        // Two detail requests leave click at 2, so a new article starts at 0 and each request adds
        // one.
        Assert.Equal(2L, Db.Scalar("select click from kb_news where id=@s", ("@s", shown)));

        var html = await web.Get("kbase/search.aspx?key=" + Uri.EscapeDataString("独特词汇"));
        Assert.Contains("可见文章", html);
        Assert.DoesNotContain("未审文章", html);
        // The result count must start with a digit from 1 to 9, so zero results fail.
        Assert.Matches("lbl_count\">[1-9]", html);

        Assert.Contains("可见文章", await web.Get("kbase/All.aspx"));
    }

    [Fact]
    public async Task FeedbackIsMailedToTheSendtoAddress()
    {
        var start = DateTime.UtcNow.AddSeconds(-1);
        var web = new Web();
        await web.Get("kbase/feedback.aspx?kid=1");
        await web.Submit("txt_submits", new() { ["txt_title"] = "有错字", ["txt_contents"] = "第三段" });
        Assert.Contains("系统已经发送邮件通知", web.Html);
        var mail = await Mail.WaitFor("kb@example.com", start);
        Assert.NotNull(mail);
        Assert.Contains("[知识库反馈 1]有错字", mail);
        Assert.Contains("第三段", mail);
    }

    [Fact]
    public async Task EditsBecomeDraftsThatAnAdministratorPassesOrDenies()
    {
        // A page row with known contents "原文" gives the edits something to replace.
        Db.Exec("insert into kb_cat(catname,pid,path,contents) values('草稿页',1,'','原文')");
        long page = (long)Db.Scalar("select max(id) from kb_cat");
        var user = new Web();
        Assert.Contains("原文", await user.Get($"kbase/Edit.aspx?id={page}"));
        // A visitor who is not signed in may post an edit. It is stored as a draft: the editor
        // shows it and isaudit becomes 1, while the page keeps its contents.
        await user.Post("kbase/Edit.aspx", Form(("t", "update"), ("id", page.ToString()), ("cnt", "改稿一")));
        Assert.Contains("改稿一", await user.Get($"kbase/Edit.aspx?id={page}"));
        Assert.Equal(1L, Db.Scalar("select isaudit from kb_cat where id=@p", ("@p", page)));

        Db.AddUser("nosy");
        var other = await Web.SignIn("nosy", "pw");
        // A signed-in user who is not an administrator can neither pass the draft nor see it in
        // the audit list.
        await other.Post("kbase/audit.aspx", Form(("t", "pass"), ("id", page.ToString())));
        Assert.Equal("原文", Db.Scalar("select contents from kb_cat where id=@p", ("@p", page)));
        Assert.DoesNotContain($"Edit.aspx?id={page}\"", await other.Get("kbase/audit.aspx"));

        var admin = await Web.SignIn();
        Assert.Contains($"Edit.aspx?id={page}\"", await admin.Get("kbase/audit.aspx"));
        await admin.Post("kbase/audit.aspx", Form(("t", "pass"), ("id", page.ToString())));
        // Passing copies the draft into the page and deletes the draft. A second pass with no
        // draft left must leave the contents as they are.
        Assert.Equal("改稿一", Db.Scalar("select contents from kb_cat where id=@p", ("@p", page)));
        Assert.Equal(0L, Db.Scalar("select count(*) from kb_draft where kid=@p", ("@p", page)));
        await admin.Post("kbase/audit.aspx", Form(("t", "pass"), ("id", page.ToString())));
        Assert.Equal("改稿一", Db.Scalar("select contents from kb_cat where id=@p", ("@p", page)));

        await user.Post("kbase/Edit.aspx", Form(("t", "update"), ("id", page.ToString()), ("cnt", "改稿二")));
        // Denying a new draft deletes it and keeps the last passed contents.
        await admin.Post("kbase/audit.aspx", Form(("t", "deny"), ("id", page.ToString())));
        Assert.Equal("改稿一", Db.Scalar("select contents from kb_cat where id=@p", ("@p", page)));
        Assert.Equal(0L, Db.Scalar("select count(*) from kb_draft where kid=@p", ("@p", page)));
    }

    [Fact]
    public async Task EditorPicturesAreStoredAndTheirAddressReturned()
    {
        var web = await Web.SignIn();
        var form = new MultipartFormDataContent { { new ByteArrayContent(Picture.Bmp(2000, 100)), "file", "big.bmp" } };
        var json = JsonDocument.Parse(await web.Post("admin/save_img.aspx", form)).RootElement;
        Assert.Equal(1, json.GetProperty("success").GetInt32());
        string url = json.GetProperty("url").GetString();
        Assert.True(File.Exists(Path.Combine(Paths.Site, url.TrimStart('/'))));
        // Offset 18 of a BMP holds its width. A 2000-pixel-wide picture is saved as 1500, so wider
        // pictures are scaled down to that width.
        Assert.Equal(1500, BitConverter.ToInt32(File.ReadAllBytes(Path.Combine(Paths.Site, url.TrimStart('/'))), 18));

        var bytes = Picture.Bmp(3, 3);
        // A data URL is saved under a month folder with a .jpg name. The next check shows the
        // bytes are stored unchanged, not converted.
        string saved = await web.Post("kadmin/base64_save.aspx", Form(("base64", "data:image/bmp;base64," + Convert.ToBase64String(bytes))));
        Assert.Matches(@"^/uploads/\d{4}-\d\d/[0-9a-f-]+\.jpg$", saved);
        Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(Paths.Site, saved.TrimStart('/'))));
    }
}
