/*
 * Tests the WeCom integration end to end against a local API endpoint: the settings pages,
 * department and staff sync, single sign-on, and the signed, encrypted callback URL check. Config
 * reads values from the site's qywx_config.xml, so the tests can build requests with the site's
 * own token, AES key and agent id. SignInThroughWeCom and Sign plus Encrypt reproduce what the
 * client and the server would send. Some tests change shared state (config values, users, the
 * enabled flag) and restore only part of it.
 */
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace Kbase.Tests;

public class WeComTests : SiteFiles
{
    const string Api = "http://127.0.0.1:8092/";

    /// <summary>
    /// Returns the value of the root child whose "key" element equals the key; First throws if no
    /// such entry exists.
    /// </summary>
    static string Config(string key) =>
        XDocument.Load(Path.Combine(Paths.Site, "app_data/qywx_config.xml")).Root.Elements().First(e => (string)e.Element("key") == key).Element("value").Value;

    /// <summary>The staff member signs in in the WeCom client, which sends the browser back to the site with a code.</summary>
    static async Task<Web> SignInThroughWeCom(string userid)
    {
        var web = new Web();
        // The local authorize endpoint answers with a redirect to the site's auto-login page,
        // carrying a code. The redirect is not followed, so the test can follow it itself.
        await web.Get(Api + "connect/oauth2/authorize?userid=" + userid + "&redirect_uri=" + Uri.EscapeDataString(Web.Root + "wx/AutoLogin_Qywx.aspx"), follow: false);
        // The auto-login page is also requested without following, so the caller can inspect where
        // the signed-in user is sent next.
        await web.Get(web.Location, follow: false);
        return web;
    }

    [Fact]
    public async Task SettingsPagesShowAndSaveAndTheTestMessageReachesWeCom()
    {
        var web = await Web.SignIn();
        await web.Get("admin/Qywx_Setting_1.aspx");
        Assert.Contains("value=\"ww_test_corp\"", web.Html);
        await web.Submit(web.Name("btn_save"), new() { [web.Name("txt_agentId")] = "1000009" });
        // The agent id is read back from the XML config rather than from the page, proving it was
        // written to disk.
        Assert.Equal("1000009", Config("AgentId"));

        await web.Get("admin/Qywx_Setting_2.aspx");
        await web.Submit(web.Name("btn_save"), new() { [web.Name("cb_wx_notice")] = "on" });
        Assert.Equal("1", SettingsTests.WebConfig("is_qywx_notice"));
        var log = Path.Combine(Paths.Repo, ".run/wecom-messages.jsonl");
        // Lines already in the message log are counted first, so exactly one new line must appear
        // after the test message; Single fails on zero or several.
        int before = File.Exists(log) ? File.ReadAllLines(log).Length : 0;
        await web.Submit(web.Name("btn_test"), new() { [web.Name("txt_toUser")] = "lisi" });
        Assert.Contains("请查看企业微信里通知", web.Html);
        var sent = File.ReadAllLines(log).Skip(before).Single();
        Assert.Contains("\"touser\": \"lisi\"", sent);
        // The test message uses the agent id saved at the start of this test.
        Assert.Contains("\"agentid\": \"1000009\"", sent);

        await web.Get("admin/qywx_setting_3.aspx");
        Assert.Contains("wx/check_qywx_server.aspx", web.Html);
        await web.Submit(web.Name("btn_save"), new() { [web.Name("txt_token")] = "newtoken" });
        Assert.Equal("newtoken", Config("Event_Token"));
    }

    [Fact]
    public async Task DepartmentsAndStaffAreSyncedIntoTheSystem()
    {
        var web = await Web.SignIn();
        Db.Exec("delete from qywx_dept; delete from qywx_users; delete from users_users where username in ('zhangsan','lisi','wangwu')");
        await web.Get("admin/Wx_Dept_Tongbu.aspx?from=exe");
        // Departments are listed in the API's order, read back through orderid.
        Assert.Equal("总公司,研发部,测试组", Db.Scalar("select group_concat(deptname) from (select deptname from qywx_dept order by orderid)"));
        await web.Get("admin/Wx_Users_TongBu.aspx");
        await web.Submit("btn_staff_tb");
        Assert.Equal(3L, Db.Scalar("select count(*) from qywx_users"));

        await web.Get("admin/Wx_Users.aspx");
        Assert.Contains("张三", web.Html);
        // The sync on the staff list sets each user's department to the deepest department name
        // only.
        await web.Submit(null, new() { ["__EVENTTARGET"] = web.Name("btn_tongbu") });
        Assert.Equal("测试组", Db.Scalar("select department from users_users where username='zhangsan'"));

        await web.Get("admin/Wx_Depts.aspx");
        await web.Submit(web.Name("btn_tongbu"));
        Assert.Equal("总公司,研发部,测试组", Db.Scalar("select group_concat(catname) from (select catname from users_dept order by id)"));

        await web.Get("admin/UserTb.aspx");
        await web.Submit("tb_user");
        // The full user sync instead writes the whole department path joined with "-".
        Assert.Equal("总公司-研发部-测试组", Db.Scalar("select department from users_users where username='zhangsan'"));
    }

    [Fact]
    public async Task FullSyncWithDelRemovesUsersNoLongerInWeCom()
    {
        using (Db.Snapshot())
        {
            Db.AddUser("left_company");
            // No sign-in is made here: the page is called with from=exe, and del=1 removes local
            // users who are no longer in WeCom.
            await new Web().Get("admin/UserTb_Qywx.aspx?from=exe&del=1");
            Assert.Equal(0L, Db.Scalar("select count(*) from users_users where username='left_company'"));
            Assert.Equal("总公司-研发部", Db.Scalar("select department from users_users where username='lisi'"));
            // Only the three WeCom staff remain after the sync.
            Assert.Equal(3L, Db.Scalar("select count(*) from users_users"));
        }
    }

    [Fact]
    public async Task SingleSignOnSendsToWeComAndSignsInTheStaffMemberOfTheCode()
    {
        var web = new Web();
        await web.Get("wx/GetCode_qywx.aspx", follow: false);
        // Both URLs are lowered because the escaped redirect_uri may differ only in the letter
        // case of its percent escapes.
        Assert.StartsWith("https://open.weixin.qq.com/connect/oauth2/authorize?appid=ww_test_corp&redirect_uri=" + Uri.EscapeDataString(Config("Auto_Login_URL")).ToLower(), web.Location.ToLower());
        Assert.Contains("agentid=1000002", web.Location);
        // ispc=1 switches to the QR sign-in URL for desktop browsers.
        await web.Get("wx/GetCode_qywx.aspx?ispc=1", follow: false);
        Assert.StartsWith("https://open.work.weixin.qq.com/wwopen/sso/qrConnect?appid=ww_test_corp&agentid=1000002", web.Location);

        // lisi is deleted so that sign-in must create the account from the WeCom profile,
        // including the display name checked below.
        Db.Exec("delete from users_users where username='lisi'");
        web = await SignInThroughWeCom("lisi");
        Assert.Equal(Web.Root + "default.aspx", web.Location);
        Assert.True(web.SignedIn);
        Assert.Equal("李四", Db.Scalar("select displayname from users_users where username='lisi'"));
        Assert.Contains("<span id=\"lbl_user\">lisi</span>", await web.Get("kbase/default.aspx"));

        var again = new Web();
        // Only the qywxusername cookie is copied, which shows that this cookie alone is enough to
        // sign in again.
        foreach (System.Net.Cookie c in web.Cookies.GetCookies(new Uri(Web.Root)))
            if (c.Name == "qywxusername") again.Cookies.Add(c);
        await again.Get("wx/AutoLogin_Qywx.aspx", follow: false);
        Assert.True(again.SignedIn);

        // A disabled account gets the disabled message instead of a sign-in. The flag is set back
        // so other tests can use lisi.
        Db.Exec("update users_users set isenable=0 where username='lisi'");
        await again.Get("wx/AutoLogin_Qywx.aspx");
        Assert.Contains("账户被禁用", again.Html);
        Db.Exec("update users_users set isenable=1 where username='lisi'");
    }

    /// <summary>
    /// Builds the msg_signature: the parts are sorted by ordinal order, joined without separators,
    /// and hashed with SHA-1 into lower-case hex. For example, ("b", "a") hashes "ab".
    /// </summary>
    static string Sign(params string[] parts)
    {
        Array.Sort(parts, StringComparer.Ordinal);
        return Convert.ToHexString(SHA1.HashData(Encoding.ASCII.GetBytes(string.Concat(parts)))).ToLower();
    }

    /// <summary>echostr as WeCom sends it: random 16 bytes, length, message, corp id; PKCS#7 to 32; AES-256-CBC.</summary>
    static string Encrypt(string aesKey, string message, string corpid)
    {
        // The 43-character config key gets one "=" so that it decodes as base64, giving the 32
        // bytes AES-256 needs.
        var key = Convert.FromBase64String(aesKey + "=");
        var msg = Encoding.UTF8.GetBytes(message);
        var plain = new List<byte>(RandomNumberGenerator.GetBytes(16));
        // The message length goes in as four big-endian bytes, so the reader knows where the
        // message ends and the corp id begins.
        plain.AddRange(new[] { (byte)(msg.Length >> 24), (byte)(msg.Length >> 16), (byte)(msg.Length >> 8), (byte)msg.Length });
        plain.AddRange(msg);
        plain.AddRange(Encoding.UTF8.GetBytes(corpid));
        // The padding is always 1 to 32 bytes: 50 bytes get 14 bytes of value 14, making 64, and
        // 64 bytes get a whole extra block of 32.
        int pad = 32 - plain.Count % 32;
        plain.AddRange(Enumerable.Repeat((byte)pad, pad));
        using var aes = Aes.Create();
        aes.Key = key;
        // The IV is the first 16 bytes of the key, and PaddingMode.None is used because the
        // 32-byte padding has already been added.
        return Convert.ToBase64String(aes.EncryptCbc(plain.ToArray(), key[..16], PaddingMode.None));
    }

    [Fact]
    public async Task CallbackUrlCheckAnswersTheDecryptedEchostrOnlyWhenSigned()
    {
        // Each callback page is checked with its own token and AES key pair from the config.
        foreach (var (page, token, aes) in new[] { ("check_qywx_server.aspx", "Event_Token", "Event_AESKey"), ("check_qywx_server_app.aspx", "Msg_Token", "Msg_AESKey") })
        {
            string echo = Encrypt(Config(aes), "echo-" + page, "ww_test_corp");
            // The timestamp and nonce are fixed, and the signature is appended last because it is
            // computed over the encrypted echostr.
            string query = $"wx/{page}?timestamp=1700000000&nonce=n1&echostr={Uri.EscapeDataString(echo)}&msg_signature=";
            Assert.Equal("echo-" + page, await new Web().Get(query + Sign(Config(token), "1700000000", "n1", echo)));
            // A signature made with the wrong token must produce an empty answer.
            Assert.Equal("", await new Web().Get(query + Sign("wrong", "1700000000", "n1", echo)));
        }
        // A correctly signed echostr sealed for another corp id is still refused, so the page must
        // check the corp id after decryption.
        string otherCorp = Encrypt(Config("Event_AESKey"), "x", "another_corp");
        Assert.Equal("", await new Web().Get($"wx/check_qywx_server.aspx?timestamp=1&nonce=n&echostr={Uri.EscapeDataString(otherCorp)}&msg_signature=" + Sign(Config("Event_Token"), "1", "n", otherCorp)));
    }
}
