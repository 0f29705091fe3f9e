/*
 * Drives the DingTalk admin pages, the staff and department sync pages and the DingTalk sign-in
 * flow through a web client, then checks the results in the site's config files, in the database
 * and in the log of notices that the local DingTalk endpoint writes. Api is the address the tests
 * expect the DingTalk endpoints at, and Config reads a saved value from dd_config.xml. The sync
 * tests rely on three seeded DingTalk staff and two departments. The test that syncs with del
 * works inside a database snapshot because it removes every other account.
 */
using System.Xml.Linq;

namespace Kbase.Tests;

public class DingTalkTests : SiteFiles
{
    const string Api = "http://127.0.0.1:8093/";

    static string Config(string key) =>
        XDocument.Load(Path.Combine(Paths.Site, "app_data/dd_config.xml")).Root.Elements().First(e => (string)e.Element("key") == key).Element("value").Value;

    [Fact]
    public async Task SettingsPagesShowAndSaveAndTheTestNoticeReachesDingTalk()
    {
        var web = await Web.SignIn();
        await web.Get("admin/DingTalk_Setting_1.aspx");
        Assert.Contains("value=\"dingappkey\"", web.Html);
        Assert.Contains(Web.Root + "dd/autologin.aspx", web.Html);
        // The agent id saved here is also checked at the end of this test, in the notice message
        // that gets sent.
        await web.Submit(web.Name("btn_save"), new() { [web.Name("txt_agentId")] = "2000009" });
        Assert.Equal("2000009", Config("AgentId"));

        await web.Get("admin/DingTalk_Setting_2.aspx");
        // The saved address appears HTML-encoded in the page, so the page is decoded before the
        // search.
        Assert.Contains("sns_authorize?appid={appid}", System.Net.WebUtility.HtmlDecode(web.Html));
        await web.Submit(web.Name("btn_save"), new() { [web.Name("txt_Login_Book_Login_URL")] = Api + "connect/oauth2/sns_authorize?appid={appid}&redirect_uri={redirect_uri}&x=1" });
        Assert.EndsWith("&x=1", Config("Login_DingTalk_URL"));
        // The upload posts every current form field, the upload button and the picture as
        // multipart data, because a file cannot go in a plain form post.
        var form = new MultipartFormDataContent();
        foreach (var kv in web.Fields()) form.Add(new StringContent(kv.Value), kv.Key);
        form.Add(new StringContent("上传"), web.Name("btn_upload"));
        // A small BMP is sent under a .jpg name. The stored path is then read from
        // dd_logo_img.txt, and its leading "~" and "/" are trimmed to find the file under the site
        // folder.
        form.Add(new ByteArrayContent(Picture.Bmp(4, 4)), web.Name("$f"), "logo.jpg");
        await web.Post("admin/DingTalk_Setting_2.aspx", form);
        string logo = File.ReadAllText(Path.Combine(Paths.Site, "template/dd_logo_img.txt"));
        Assert.True(File.Exists(Path.Combine(Paths.Site, logo.TrimStart('~', '/'))));
        Assert.Contains(logo, await web.Get("admin/DingTalk_Setting_2.aspx"));
        await Task.Delay(1100);
        // Pressing the upload button again with no file must leave the stored logo path unchanged.
        await web.Submit(web.Name("btn_upload"));
        Assert.Equal(logo, File.ReadAllText(Path.Combine(Paths.Site, "template/dd_logo_img.txt")));

        await web.Get("admin/DingTalk_Setting_3.aspx");
        await web.Submit(web.Name("btn_save"), new() { [web.Name("cb_wx_notice")] = "on" });
        Assert.Equal("1", SettingsTests.WebConfig("is_dd_notice"));
        var log = Path.Combine(Paths.Repo, ".run/dingtalk-notices.jsonl");
        // Lines already in the notice log are counted so that only the line added by this test's
        // send is examined. The log may not exist before the first notice.
        int before = File.Exists(log) ? File.ReadAllLines(log).Length : 0;
        await web.Submit(web.Name("btn_test"), new() { [web.Name("txt_toUser")] = "sunqi" });
        Assert.Contains("请到钉钉里查看通知", web.Html);
        // Single fails if the send wrote no line or more than one.
        var sent = File.ReadAllLines(log).Skip(before).Single();
        Assert.Contains("\"userid_list\": \"sunqi\"", sent);
        Assert.Contains("\"agent_id\": \"2000009\"", sent);
    }

    [Fact]
    public async Task DepartmentsAndStaffAreSyncedIntoTheSystem()
    {
        var web = await Web.SignIn();
        // Clearing the synced staff table and the three seeded staff accounts makes every later
        // check depend on this run's sync.
        Db.Exec("delete from dd_users; delete from users_users where username in ('zhaoliu','sunqi','zhouba')");
        await web.Get("admin/DingTalk_Dept_Tongbu.aspx");
        await web.Submit("btn_dept_tb");
        Assert.Equal("产品部:1,设计组:2", Db.Scalar("select group_concat(deptname || ':' || parentid) from (select * from dd_dept order by deptid)"));
        // The from=exe form runs the sync without the button. Getting the same two departments
        // again shows that a repeat sync does not duplicate them.
        await web.Get("admin/DingTalk_Dept_Tongbu.aspx?from=exe");
        Assert.Equal("产品部:1,设计组:2", Db.Scalar("select group_concat(deptname || ':' || parentid) from (select * from dd_dept order by deptid)"));
        await web.Get("admin/DingTalk_Users_Tongbu.aspx?from=exe");
        Assert.Equal("设计组", Db.Scalar("select department from dd_users where username='zhaoliu'"));
        Assert.Equal(3L, Db.Scalar("select count(*) from dd_users"));

        await web.Get("admin/APIManagement.aspx");
        Assert.Contains("赵六", web.Html);
        // The button is raised as an ASP.NET postback through __EVENTTARGET. It links each local
        // account to its staff member, which the stored unionid shows.
        await web.Submit(null, new() { ["__EVENTTARGET"] = web.Name("btn_tongbu") });
        Assert.Equal("u-zhaoliu", Db.Scalar("select unionid from users_users where username='zhaoliu'"));

        await web.Get("admin/DingTalk_Dept.aspx");
        await web.Submit(web.Name("btn_tongbu"));
        // This sync copies the DingTalk departments into the site's own department table.
        Assert.Equal("产品部,设计组", Db.Scalar("select group_concat(catname) from (select catname from users_dept order by catname)"));
    }

    [Fact]
    public async Task FullSyncGivesFullDepartmentNamesAndWithDelRemovesOthers()
    {
        // The snapshot is needed because the sync with del=1 deletes every account DingTalk does
        // not list, including the ones other tests sign in with.
        using (Db.Snapshot())
        {
            Db.AddUser("gone_from_dd");
            await new Web().Get("admin/UserTb_Dd.aspx?from=exe");
            // A full sync writes the department as the whole path joined with "-", parent first.
            Assert.Equal("产品部-设计组", Db.Scalar("select department from users_users where username='zhaoliu'"));
            // Without del, an account that exists only locally survives.
            Assert.Equal(1L, Db.Scalar("select count(*) from users_users where username='gone_from_dd'"));
            // Setting an old title in the synced table shows that the next sync reads staff from
            // DingTalk again rather than reusing that table.
            Db.Exec("update dd_users set title='旧职位' where username='zhaoliu'");
            await new Web().Get("admin/UserTb_Dd.aspx?from=exe&del=1");
            Assert.Equal(2L, Db.Scalar("select count(*) from dd_dept"));
            Assert.Equal("设计师", Db.Scalar("select title from users_users where username='zhaoliu'"));
            Assert.Equal(0L, Db.Scalar("select count(*) from users_users where username='gone_from_dd'"));
            // After del=1, no account outside the three seeded staff remains.
            Assert.Equal(0L, Db.Scalar("select count(*) from users_users where username not in ('zhaoliu','sunqi','zhouba')"));
            Assert.Equal(2L, Db.Scalar("select count(*) from users_users where username in ('zhaoliu','sunqi')"));
        }
    }

    [Fact]
    public async Task SignInGoesThroughDingTalkAndSignsInTheStaffMemberOfTheCode()
    {
        var web = new Web();
        // follow: false leaves the redirect unfollowed, so its Location can be checked step by
        // step.
        await web.Get("dd/autologin.aspx", follow: false);
        Assert.EndsWith("GetCode_dd.aspx", web.Location);
        // ispc=1 chooses the QR-code login address. Without it, the page sends the browser to the
        // authorize address with a redirect back to autologin.aspx.
        await web.Get("dd/GetCode_dd.aspx?ispc=1", follow: false);
        Assert.StartsWith(Api + "connect/qrconnect?appid=dingoa_login&response_type=code&scope=snsapi_login", web.Location);
        await web.Get("dd/GetCode_dd.aspx", follow: false);
        Assert.Contains("sns_authorize?appid=dingoa_login", web.Location);
        // Both sides are compared in lower case, since the case of the percent escapes may differ.
        Assert.EndsWith("redirect_uri=" + Uri.EscapeDataString(Web.Root + "dd/autologin.aspx").ToLower(), web.Location.ToLower());

        // The account is removed so that the sign-in must create it again. The department sync is
        // rerun so the account's department can be filled in.
        Db.Exec("delete from users_users where username='sunqi'; delete from dd_dept");
        await new Web().Get("admin/DingTalk_Dept_Tongbu.aspx?from=exe");
        // The authorize address is followed with a userid added. Its redirect chain reaches
        // AutoLogin2.aspx with a code, which signs in and lands on default.aspx.
        await web.Get(web.Location + "&userid=sunqi", follow: false);
        await web.Get(web.Location, follow: false);
        Assert.Contains("AutoLogin2.aspx?code=", web.Location);
        await web.Get(web.Location, follow: false);
        Assert.Equal(Web.Root + "default.aspx", web.Location);
        Assert.True(web.SignedIn);
        // The recreated account takes its display name and department from DingTalk.
        Assert.Equal("孙七|产品部", Db.Scalar("select displayname || '|' || department from users_users where username='sunqi'"));

        var again = new Web();
        // Only the ddusername cookie is copied to a fresh client, which shows that this cookie
        // alone signs in through autologin.aspx.
        foreach (System.Net.Cookie c in web.Cookies.GetCookies(new Uri(Web.Root)))
            if (c.Name == "ddusername") again.Cookies.Add(c);
        await again.Get("dd/autologin.aspx", follow: false);
        Assert.True(again.SignedIn);

        // A disabled account is refused even with a valid cookie. It is enabled again straight
        // away for the checks below.
        Db.Exec("update users_users set isenable=0 where username='sunqi'");
        Assert.Contains("账户被禁用", await again.Get("dd/autologin.aspx"));
        Db.Exec("update users_users set isenable=1 where username='sunqi'");

        var forged = new Web();
        // A cookie made from only the base64 of the username is refused, so a working cookie must
        // carry more than that.
        forged.Cookies.Add(new System.Net.Cookie("ddusername", Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("sunqi")), "/", "127.0.0.1"));
        Assert.Contains("账户错误", await forged.Get("dd/autologin.aspx"));
        Assert.False(forged.SignedIn);

        // An unknown code sends the browser to deny.aspx with an error code in the query.
        await again.Get("dd/AutoLogin2.aspx?code=forged", follow: false);
        Assert.EndsWith("deny.aspx?errcode=errcode_is_40078", again.Location);
    }
}
