/*
 * Tests the category tree shared by the knowledge base and the document folders: adding, renaming,
 * moving, deleting and ordering nodes, and the rights that decide who may edit them. Each test
 * makes its own root with NewRoot, so it does not depend on seeded categories; it makes users with
 * AddUser and gives rights through rows in kb_security. A kb_cat path lists every ancestor id
 * between dots, and several tests check that a move rewrites the path of a node and of everything
 * below it. Op posts a form body to kadmin/op.aspx, which answers an add with the new id.
 */
using System.Text.Json;

namespace Kbase.Tests;

public class TreeTests
{
    /// <summary>
    /// Inserts a root with pid 0, then sets its path to ".id." and appends "-id" to its name, so
    /// roots made by earlier runs never clash. With id 42, "可写库" becomes "可写库-42" with path ".42.".
    /// </summary>
    static long NewRoot(string name)
    {
        Db.Exec("insert into kb_cat(catname,pid,orderid,catid) values(@n,0,99,1)", ("@n", name));
        // max(id) is the row just inserted, since tests run one at a time.
        long id = (long)Db.Scalar("select max(id) from kb_cat");
        Db.Exec("update kb_cat set path='.' || id || '.', catname=catname || '-' || id where id=@i", ("@i", id));
        return id;
    }

    static string Path(long id) => (string)Db.Scalar("select path from kb_cat where id=@i", ("@i", id));

    /// <summary>
    /// The query text is sent as typed, in UTF-8, as a form post body.
    /// </summary>
    static Task<string> Op(Web web, string query) => web.Post("kadmin/op.aspx", new StringContent(query, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded"));

    [Fact]
    public async Task KadminListsOnlyWritableRootsAndNavReturnsTheTree()
    {
        long open = NewRoot("可写库"), closed = NewRoot("只读库");
        Db.AddUser("writer", "", "kbwriters");
        // The writer reaches the first root through the group kbwriters with attribute 1, and the
        // second only through a user row with attribute 0.
        Db.Exec("insert into kb_security(treeid,roletype,name,attribute) values(@t,'group','kbwriters',1),(@c,'user','writer',0)", ("@t", open), ("@c", closed));
        var web = await Web.SignIn("writer", "pw");
        var html = await web.Get("kadmin/default.aspx");
        // Only the root with write rights is listed, with a link to its manager page.
        Assert.Contains($"kmgr.aspx?rootid={open}\">可写库-{open}", html);
        Assert.DoesNotContain($"只读库-{closed}", html);
        Assert.Contains($"var rootid = '{open}'", await web.Get($"kadmin/kmgr.aspx?rootid={open}"));

        // Under root 1 the seeded children can be dragged, but the root itself cannot.
        var nav = JsonDocument.Parse(await web.Get("kadmin/nav.aspx?rootid=1")).RootElement.EnumerateArray().ToList();
        Assert.Contains(nav, n => n.GetProperty("name").GetString() == "入门" && n.GetProperty("pId").GetInt32() == 1 && n.GetProperty("drag").GetString() == "true");
        Assert.Contains(nav, n => n.GetProperty("id").GetInt32() == 1 && n.GetProperty("drag").GetString() == "false");
    }

    [Fact]
    public async Task OpAddsRenamesMovesAndDeletesKeepingPathsAndOrder()
    {
        long root = NewRoot("操作库");
        var web = await Web.SignIn();
        // add answers with the new id as plain text; pid is the parent, and doctype is stored with
        // the node.
        long a = long.Parse(await Op(web, $"t=add&pid={root}&name=甲&doctype=md"));
        long b = long.Parse(await Op(web, $"t=add&pid={root}&name=乙&doctype=xls"));
        long c = long.Parse(await Op(web, $"t=add&pid={a}&name=丙&doctype=md"));
        // c's path lists root, a and c, so a new node's path extends its parent's path.
        Assert.Equal($".{root}.{a}.{c}.", Path(c));
        Assert.Equal("xls", Db.Scalar("select doctype from kb_cat where id=@i", ("@i", b)));
        // A later sibling gets a larger orderid.
        Assert.True(Convert.ToDouble(Db.Scalar("select orderid from kb_cat where id=@i", ("@i", b))) > Convert.ToDouble(Db.Scalar("select orderid from kb_cat where id=@i", ("@i", a))));

        // For update and del, pid names the node itself, not its parent.
        await Op(web, $"t=update&pid={a}&name=甲甲");
        Assert.Equal("甲甲", Db.Scalar("select catname from kb_cat where id=@i", ("@i", a)));

        // An inner move puts a under b and rewrites the paths of a and of c below it.
        await Op(web, $"t=move&fromid={a}&toid={b}&pid={b}&moveType=inner");
        Assert.Equal((long)b, Db.Scalar("select pid from kb_cat where id=@i", ("@i", a)));
        Assert.Equal($".{root}.{b}.{a}.", Path(a));
        Assert.Equal($".{root}.{b}.{a}.{c}.", Path(c));

        // A prev move with pid set to root puts a back beside b and before it in order; c's path
        // follows again.
        await Op(web, $"t=move&fromid={a}&toid={b}&pid={root}&moveType=prev");
        Assert.Equal($".{root}.{a}.{c}.", Path(c));
        Assert.True(Convert.ToDouble(Db.Scalar("select orderid from kb_cat where id=@i", ("@i", a))) < Convert.ToDouble(Db.Scalar("select orderid from kb_cat where id=@i", ("@i", b))));

        // Deleting a also deletes its child c; the sibling b stays.
        await Op(web, $"t=del&pid={a}");
        Assert.Equal(0L, Db.Scalar("select count(*) from kb_cat where id in (@a,@c)", ("@a", a), ("@c", c)));
        Assert.Equal(1L, Db.Scalar("select count(*) from kb_cat where id=@b", ("@b", b)));
    }

    [Fact]
    public async Task PageEditorsSaveForWritersAndSendOthersToXx()
    {
        long root = NewRoot("编辑库");
        var admin = await Web.SignIn();
        long page = long.Parse(await Op(admin, $"t=add&pid={root}&name=页面&doctype=md"));
        long sheet = long.Parse(await Op(admin, $"t=add&pid={root}&name=表&doctype=xls"));
        Db.AddUser("author");
        long author = (long)Db.Scalar("select uid from users_users where username='author'");
        // The author gets write rights on the root and is made creator of the page but not of the
        // sheet.
        Db.Exec("insert into kb_security(treeid,roletype,name,attribute) values(@t,'user','author',1)", ("@t", root));
        Db.Exec("update kb_cat set createuid=@u where id=@p", ("@u", author), ("@p", page));

        var web = await Web.SignIn("author", "pw");
        await web.Get($"kadmin/Update.aspx?id={page}");
        Assert.Contains("value=\"页面\"", web.Html);
        // Title and tags are escaped before form encoding, so they arrive escaped twice; the saved
        // values show that the page unescapes them.
        await web.Post("kadmin/Update.aspx", new FormUrlEncodedContent(new Dictionary<string, string>
            { ["t"] = "update", ["id"] = page.ToString(), ["title"] = Uri.EscapeDataString("新标题"), ["tags"] = Uri.EscapeDataString("甲， 乙 甲"), ["cnt"] = "正文" }));
        Assert.Equal("新标题", Db.Scalar("select catname from kb_cat where id=@p", ("@p", page)));
        // The tags are split at the full-width comma and at the space, and the duplicate is
        // dropped, keeping first-seen order in both kb_cat and kb_tags.
        Assert.Equal("甲,乙", Db.Scalar("select tags from kb_cat where id=@p", ("@p", page)));
        Assert.Equal("甲,乙", Db.Scalar("select group_concat(tag) from (select tag from kb_tags where kid=@p order by id)", ("@p", page)));

        // An id with no row makes the page fail with status 500.
        await web.Post("kadmin/Update.aspx", new FormUrlEncodedContent(new Dictionary<string, string> { ["t"] = "update", ["id"] = "999999", ["title"] = "x", ["tags"] = "", ["cnt"] = "x" }));
        Assert.Equal(System.Net.HttpStatusCode.InternalServerError, web.Status);

        // The author did not create the sheet, so delete and rename have no effect on it, as the
        // unchanged name shows.
        await Op(web, $"t=del&pid={sheet}");
        await Op(web, $"t=update&pid={sheet}&name=改");
        Assert.Equal("表", Db.Scalar("select catname from kb_cat where id=@p", ("@p", sheet)));
        // A node the author adds belongs to the author and can be deleted by them.
        long mine = long.Parse(await Op(web, $"t=add&pid={root}&name=自己的&doctype=md"));
        await Op(web, $"t=del&pid={mine}");
        Assert.Equal(0L, Db.Scalar("select count(*) from kb_cat where id=@m", ("@m", mine)));

        // Without ownership, the sheet page shows no save button and a save post is refused.
        await web.Get($"kadmin/xls.aspx?id={sheet}");
        Assert.DoesNotContain("保存", web.Html);
        FormUrlEncodedContent Save() => new(new Dictionary<string, string> { ["t"] = "update", ["title"] = "表二", ["tags"] = "丁", ["cnt"] = "a,b" });
        await web.Post($"kadmin/xls.aspx?id={sheet}", Save());
        Assert.Contains("无权访问", web.Html);
        Assert.Equal("表", Db.Scalar("select catname from kb_cat where id=@p", ("@p", sheet)));
        // Once the author owns the sheet, the same post saves its title and tags.
        Db.Exec("update kb_cat set createuid=@u where id=@p", ("@u", author), ("@p", sheet));
        await web.Post($"kadmin/xls.aspx?id={sheet}", Save());
        Assert.Equal("表二", Db.Scalar("select catname from kb_cat where id=@p", ("@p", sheet)));
        Assert.Equal("丁", Db.Scalar("select tags from kb_cat where id=@p", ("@p", sheet)));
        Assert.Contains("value=\"丁\"", await web.Get($"kadmin/xls.aspx?id={sheet}"));

        Db.AddUser("stranger");
        var other = await Web.SignIn("stranger", "pw");
        // A user with no rights gets the refusal text and a link to xx.aspx.
        await other.Get($"kadmin/Update.aspx?id={page}");
        Assert.Contains("无权访问", other.Html);
        Assert.Contains("xx.aspx", other.Html);
    }

    [Fact]
    public async Task EdocFoldersAreAddedRenamedMovedAndDeletedByAdministrators()
    {
        long root = NewRoot("文档库");
        var web = await Web.SignIn();
        await web.Get($"edoc/NewPage.aspx?treeid={root}&action=add");
        // A folder made here gets "administrators;" as its roles.
        await web.Submit(web.Name("btn_new"), new() { [web.Name("txt_foldername")] = "子目录" });
        long child = (long)Db.Scalar("select id from kb_cat where pid=@r and catname='子目录'", ("@r", root));
        Assert.Equal("administrators;", Db.Scalar("select roles from kb_cat where id=@c", ("@c", child)));

        await web.Get($"edoc/NewPage.aspx?treeid={child}&action=edit");
        Assert.Contains("checked=\"checked\"", web.Html);
        // Unticking the only role box saves the roles as an empty string.
        await web.Submit(web.Name("btn_edit"), new() { [web.Name("txt_newfoldername2")] = "改名", [web.Name("cbl_role$0")] = null });
        Assert.Equal("改名", Db.Scalar("select catname from kb_cat where id=@c", ("@c", child)));
        Assert.Equal("", Db.Scalar("select roles from kb_cat where id=@c", ("@c", child)));

        long other = NewRoot("另一库");
        // Moving a folder under its own child, or onto itself, is refused with a message.
        await web.Get($"edoc/NewPage.aspx?treeid={root}&action=move");
        await web.Submit(web.Name("btn_move"), new() { [web.Name("ddl_parentname")] = child.ToString() });
        Assert.Contains("无法将类别移到自己子类中", web.Html);
        await web.Get($"edoc/NewPage.aspx?treeid={child}&action=move");
        await web.Submit(web.Name("btn_move"), new() { [web.Name("ddl_parentname")] = child.ToString() });
        Assert.Contains("无法将自己类移动到自己类中", web.Html);
        // A move to another root rewrites the path under the new parent.
        await web.Submit(web.Name("btn_move"), new() { [web.Name("ddl_parentname")] = other.ToString() });
        Assert.Equal($".{other}.{child}.", Path(child));

        await web.Get($"edoc/NewPage.aspx?treeid={other}&action=del");
        // Deleting the root also removes the child that was moved into it.
        await web.Submit(web.Name("btn_del"));
        Assert.Equal(0L, Db.Scalar("select count(*) from kb_cat where id in (@o,@c)", ("@o", other), ("@c", child)));

        Db.AddUser("stranger");
        var plain = await Web.SignIn("stranger", "pw");
        // A user without admin rights is redirected to deny.aspx.
        await plain.Get($"edoc/NewPage.aspx?treeid={root}", follow: false);
        Assert.EndsWith("deny.aspx", plain.Location);
    }

    [Fact]
    public async Task FolderRightsAreAddedListedAndClearTheCache()
    {
        long root = NewRoot("权限库");
        Db.AddUser("late_writer");
        var user = await Web.SignIn("late_writer", "pw");
        // Before any rights are given, the new user does not see the root.
        Assert.DoesNotContain($"权限库-{root}", await user.Get("kadmin/default.aspx"));

        var web = await Web.SignIn();
        await web.Get($"edoc/foldersecrityadd.aspx?treeid={root}&roletype=user");
        // The Add postback takes names separated by ";", and rpt_roletype 1 gives write rights. An
        // unknown name still gets a row, so there are two rows.
        await web.Submit(null, new() { ["__EVENTTARGET"] = "Add", ["rpt_roletype"] = "1", ["txt_user"] = "late_writer;ghost" });
        Assert.Equal(2L, Db.Scalar("select count(*) from kb_security where treeid=@t and attribute=1", ("@t", root)));
        // Adding an existing name again makes no new row.
        await web.Submit(null, new() { ["__EVENTTARGET"] = "Add", ["rpt_roletype"] = "1", ["txt_user"] = "late_writer" });
        Assert.Equal(2L, Db.Scalar("select count(*) from kb_security where treeid=@t", ("@t", root)));

        Assert.Contains("读写Write", await web.Get($"edoc/FolderSecurity.aspx?treeid={root}&roletype=user"));
        Assert.Contains("late_writer", web.Html);
        // The same signed-in client now sees the root, so the root list is not kept from its first
        // visit.
        Assert.Contains($"权限库-{root}", await user.Get("kadmin/default.aspx"));
    }

    [Fact]
    public async Task SiblingOrderIsShownAndSaved()
    {
        long root = NewRoot("排序库");
        var web = await Web.SignIn();
        long a = long.Parse(await Op(web, $"t=add&pid={root}&name=一&doctype=md"));
        long b = long.Parse(await Op(web, $"t=add&pid={root}&name=二&doctype=md"));
        var html = await web.Get($"admin/folder_op_order.aspx?treeid={a}");
        // Siblings are listed in orderid order.
        Assert.True(html.IndexOf(">一") < html.IndexOf(">二"));
        // The order action takes the ids in their new order.
        await web.Post("admin/folder_op_order.aspx", new FormUrlEncodedContent(new Dictionary<string, string> { ["action"] = "order", ["uids"] = $"{b},{a}" }));
        html = await web.Get($"admin/folder_op_order.aspx?treeid={a}");
        Assert.True(html.IndexOf(">二") < html.IndexOf(">一"));

        await web.Post("admin/ajax/Orders.aspx", new FormUrlEncodedContent(new Dictionary<string, string> { ["uids"] = $"{a},{b}" }));
        // b, second in the uids list, gets orderid 1.
        Assert.Equal(1.0, Convert.ToDouble(Db.Scalar("select orderid from kb_cat where id=@b", ("@b", b))));
        // With t=news, the kb_news row with the given id gets the given number as its orderid.
        await web.Post("admin/ajax/Orders.aspx", new FormUrlEncodedContent(new Dictionary<string, string> { ["t"] = "news", ["id"] = "1", ["text"] = "7" }));
        Assert.Equal(7.0, Convert.ToDouble(Db.Scalar("select orderid from kb_news where id=1")));
    }
}
