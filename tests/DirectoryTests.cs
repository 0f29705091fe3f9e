/*
 * Tests sign-in and user import against a directory. UseDirectory turns on the isusead switch in
 * web.config; after that, passwords are checked by the directory and accounts are created or
 * refreshed under their domain-prefixed names. Import pages are run both in the from=exe form and
 * from the admin button. The import with del=1 works inside a database snapshot because it deletes
 * every account not in the directory.
 */
namespace Kbase.Tests;

public class DirectoryTests : SiteFiles
{
    static void UseDirectory() =>
        File.WriteAllText(Path.Combine(Paths.Site, "web.config"), File.ReadAllText(Path.Combine(Paths.Site, "web.config")).Replace("key=\"isusead\" value=\"0\"", "key=\"isusead\" value=\"1\""));

    [Fact]
    public async Task DirectoryPasswordSignsInAndCreatesTheUserAndProfileGivesTheNotice()
    {
        UseDirectory();
        // Both the short name and the domain-prefixed name are cleared, so the sign-in must create
        // the account.
        Db.Exec("delete from users_users where username in ('lina','CORP\\lina')");
        var web = await Web.SignIn("lina", "Passw0rd");
        Assert.True(web.SignedIn);
        Assert.Equal("研发部|lina@corp.local", Db.Scalar("select department || '|' || email from users_users where username='CORP\\lina'"));
        // The account is stored under the domain-prefixed name only.
        Assert.Equal(0L, Db.Scalar("select count(*) from users_users where username='lina'"));

        // An old department shows that each sign-in refreshes the account from the directory.
        Db.Exec("update users_users set department='旧部门' where username='CORP\\lina'");
        Assert.True((await Web.SignIn("CORP\\lina", "Passw0rd")).SignedIn);
        Assert.Equal("研发部", Db.Scalar("select department from users_users where username='CORP\\lina'"));

        await web.Get("myprofile.aspx");
        await web.Submit("submit", new() { ["address"] = "B-2" });
        Assert.Contains("在集成域AD模式下", web.Html);

        var bad = await Web.SignIn("lina", "wrong");
        Assert.False(bad.SignedIn);
        Assert.Contains("登录失败", bad.Html);
        Assert.False((await Web.SignIn("nobody", "Passw0rd")).SignedIn);
    }

    [Fact]
    public async Task DirectoryUsersAreImportedAndUpdated()
    {
        // SQLite's LIKE has no escape character by default, so the backslash matches itself and
        // this removes every domain-prefixed account.
        Db.Exec("delete from users_users where username like 'CORP\\%'");
        // A row with a stale department checks that the import updates existing accounts as well
        // as adding new ones.
        Db.Exec("insert into users_users(username,department) values('CORP\\lina','旧部门')");
        await new Web().Get("admin/UserTb_Ad.aspx?from=exe");
        Assert.Equal("王磊|研发部|Beijing|A-301", Db.Scalar("select displayname || '|' || department || '|' || city || '|' || office from users_users where username='CORP\\wanglei'"));
        Assert.Equal("研发部", Db.Scalar("select department from users_users where username='CORP\\lina'"));

        Db.Exec("delete from users_users where username like 'CORP\\%'");
        var web = await Web.SignIn();
        await web.Get("admin/UserImportsFromAD.aspx");
        await web.Submit("btn_import");
        Assert.Equal(3L, Db.Scalar("select count(*) from users_users where username like 'CORP\\%'"));
    }

    [Fact]
    public async Task ImportWithDelRemovesUsersNotInTheDirectoryAndRebuildsDepartments()
    {
        using (Db.Snapshot())
        {
            // Only the three directory accounts and their two departments remain; the snapshot
            // puts everything back afterwards.
            await new Web().Get("admin/UserTb_ad.aspx?from=exe&del=1");
            Assert.Equal("CORP\\chengang,CORP\\lina,CORP\\wanglei", Db.Scalar("select group_concat(username) from (select username from users_users order by username)"));
            Assert.Equal("研发部,销售部", Db.Scalar("select group_concat(catname) from (select catname from users_dept order by catname)"));
        }
    }
}
