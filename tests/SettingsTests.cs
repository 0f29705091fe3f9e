/*
 * Covers the admin settings pages: SMTP and Exchange mail, site name and home page, backups and
 * the database tool. Results are read back from web.config, app_data/email.xml, the message
 * folders that the local mail services fill, and the data file. Tests that switch mail to Exchange
 * switch back in finally, so later tests send through SMTP. The database tool test works inside a
 * snapshot because it empties tables that others need.
 */
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.Data.Sqlite;

namespace Kbase.Tests;

public class SettingsTests : SiteFiles
{
    public static string WebConfig(string key) =>
        XDocument.Load(Path.Combine(Paths.Site, "web.config")).Descendants("add").First(e => (string)e.Attribute("key") == key).Attribute("value").Value;

    static string EmailXml(string key) =>
        XDocument.Load(Path.Combine(Paths.Site, "app_data/email.xml")).Root.Elements().First(e => (string)e.Element("key") == key).Element("value").Value;

    static string[] EwsMessages(DateTime after)
    {
        var dir = Path.Combine(Paths.Repo, ".run/ews");
        // Each file in this folder is one message the Exchange endpoint received; only files
        // written at or after the given time count.
        return Directory.Exists(dir) ? new DirectoryInfo(dir).GetFiles().Where(f => f.LastWriteTimeUtc >= after).Select(f => File.ReadAllText(f.FullName)).ToArray() : Array.Empty<string>();
    }

    [Fact]
    public async Task SmtpSettingsAreShownSavedAndTestedAndEachMailPageSendsToTheOneInUse()
    {
        var web = await Web.SignIn();
        await web.Get("admin/Config_Email.aspx");
        Assert.Contains("value=\"127.0.0.1\"", web.Html);
        // A null value leaves the mail checkbox unticked, which is saved as 0. The port field
        // keeps the value shown.
        await web.Submit("save", new() { ["txt_friendlyname"] = "知识库通知", ["cb_issendmail"] = null });
        Assert.Equal("知识库通知", EmailXml("friendlyname"));
        Assert.Equal("2525", EmailXml("port"));
        Assert.Equal("0", WebConfig("issendmail"));

        // The start is set one second back so a message written within the same second still
        // counts.
        var start = DateTime.UtcNow.AddSeconds(-1);
        await web.Get("admin/Config_Email.aspx");
        await web.Submit("test", new() { ["txt_testemail"] = "tester@example.com", ["cb_issendmail"] = "on" });
        Assert.Contains("系统已经发送邮件", web.Html);
        Assert.Contains("您收到此邮件说明邮件配置正确", await Mail.WaitFor("tester@example.com", start));
        await web.Submit("save", new() { ["cb_issendmail"] = "on", ["txt_friendlyname"] = "知识库" });
        Assert.Equal("1", WebConfig("issendmail"));

        try
        {
            // lb_switch is a postback link, so it is raised through __EVENTTARGET. It turns
            // isusenetsendmail off and redirects to the Exchange page, and from then on the SMTP
            // page redirects there too.
            await web.Submit(null, new() { ["__EVENTTARGET"] = "lb_switch" }, follow: false);
            Assert.EndsWith("Config_Email_EWS.aspx", web.Location);
            Assert.Equal("0", WebConfig("isusenetsendmail"));
            await web.Get("admin/Config_Email.aspx", follow: false);
            Assert.EndsWith("Config_Email_EWS.aspx", web.Location);
        }
        finally
        {
            // Switching back in finally keeps later tests on SMTP even when an assertion above
            // fails; the checks after finally confirm the switch.
            await web.Get("admin/Config_Email_EWS.aspx");
            await web.Submit(null, new() { ["__EVENTTARGET"] = "lb_switch" }, follow: false);
        }
        Assert.Equal("1", WebConfig("isusenetsendmail"));
        await web.Get("admin/Config_Email_EWS.aspx", follow: false);
        Assert.EndsWith("Config_Email.aspx", web.Location);
    }

    [Fact]
    public async Task ExchangeSettingsSendThroughTheServiceWithTheConfiguredAccountOnly()
    {
        var web = await Web.SignIn();
        await web.Get("admin/Config_Email.aspx");
        await web.Submit(null, new() { ["__EVENTTARGET"] = "lb_switch" }, follow: false);
        try
        {
            await web.Get("admin/Config_Email_EWS.aspx");
            var start = DateTime.UtcNow.AddSeconds(-1);
            await web.Submit("btn_test", new() { ["txt_text"] = "ews-reader@example.com" });
            Assert.Contains("请检查邮箱", web.Html);
            // One test send gives exactly one message, addressed as entered and with the fixed
            // test subject.
            var kept = EwsMessages(start);
            Assert.Single(kept);
            Assert.Contains("<to>ews-reader@example.com</to>", kept[0]);
            Assert.Contains("<subject>test email</subject>", kept[0]);

            start = DateTime.UtcNow.AddSeconds(-1);
            var feedback = new Web();
            await feedback.Get("kbase/feedback.aspx?kid=1");
            await feedback.Submit("txt_submits", new() { ["txt_title"] = "经由Exchange", ["txt_contents"] = "x" });
            Assert.Contains(EwsMessages(start), m => m.Contains("经由Exchange") && m.Contains("<to>kb@example.com</to>"));

            await web.Get("admin/Config_Email_EWS.aspx");
            Assert.Contains("value=\"ewsuser\"", web.Html);
            // A wrong password is saved as typed. A test send must then produce no new message and
            // no success text.
            await web.Submit("Button1", new() { ["txt_ews_password"] = "wrong" });
            Assert.Equal("wrong", EmailXml("ews_password"));
            int sent = EwsMessages(DateTime.MinValue).Length;
            await web.Submit("btn_test", new() { ["txt_text"] = "ews-reader@example.com" });
            Assert.Equal(sent, EwsMessages(DateTime.MinValue).Length);
            Assert.DoesNotContain("请检查邮箱", web.Html);
        }
        finally
        {
            // Restoring the password and the switch keeps later tests working even when an
            // assertion fails; the checks after finally confirm both.
            await web.Get("admin/Config_Email_EWS.aspx");
            await web.Submit("Button1", new() { ["txt_ews_password"] = "ewspass" });
            await web.Submit(null, new() { ["__EVENTTARGET"] = "lb_switch" });
        }
        Assert.Equal("ewspass", EmailXml("ews_password"));
        Assert.Equal("1", WebConfig("isusenetsendmail"));
    }

    [Fact]
    public async Task SiteSettingsShowVersionAndPathAndSaveCompanyNameAndHomePage()
    {
        var web = await Web.SignIn();
        await web.Get("admin/Default.aspx");
        // The page shows the site version and the folder the site runs from.
        Assert.Contains(">1.0.0.0<", web.Html);
        Assert.Contains(Paths.Site, web.Html);
        await web.Submit(web.Name("btn_companyname"), new() { [web.Name("txt_companyname")] = "某某公司" });
        Assert.Equal("某某公司", WebConfig("companyname"));

        await web.Get("admin/setting_home.aspx");
        await web.Submit(web.Name("btn_save"), new() { [web.Name("txt_question")] = "<h2>新的首页</h2>" });
        // A fresh anonymous client sees the saved home HTML on the front page.
        Assert.Contains("<h2>新的首页</h2>", await new Web().Get("kbase/default.aspx"));
    }

    [Fact]
    public async Task BackupsAreRealCopiesOfTheData()
    {
        var web = await Web.SignIn();
        var dir = Path.Combine(Paths.Site, "dbback");
        // Files already in dbback are remembered, so only the ones this test makes are checked.
        var before = Directory.Exists(dir) ? Directory.GetFiles(dir).ToHashSet() : new();
        await web.Get("admin/setting_dbback.aspx");
        await web.Submit(web.Name("Button1"));
        Assert.Contains("操作成功", web.Html);
        // The pause puts the second backup a second after the first; the test expects two new
        // files.
        await Task.Delay(1100);
        await web.Get("admin/DB_Tool.aspx");
        await web.Submit("btn_back");
        var made = Directory.GetFiles(dir).Where(f => !before.Contains(f)).ToList();
        Assert.Equal(2, made.Count);
        foreach (var file in made)
        {
            // ReadOnly opens each backup without changing it. Finding the admin account at uid 1
            // shows the file is a real copy of the data.
            using var c = new SqliteConnection("Data Source=" + file + ";Mode=ReadOnly");
            c.Open();
            using var cmd = c.CreateCommand();
            cmd.CommandText = "select username from users_users where uid=1";
            Assert.Equal("admin", cmd.ExecuteScalar());
        }
    }

    [Fact]
    public async Task DbToolEmptiesTempClearsUnkeptTablesAndInstallsTheSchema()
    {
        var web = await Web.SignIn();
        // A file placed in temp must be deleted, while the temp folder itself stays.
        var temp = Path.Combine(Paths.Site, "temp", "old.tmp");
        File.WriteAllText(temp, "x");
        await web.Get("admin/DB_Tool.aspx");
        await web.Submit("btn_clear");
        Assert.False(File.Exists(temp));
        Assert.True(Directory.Exists(Path.GetDirectoryName(temp)));

        long users = (long)Db.Scalar("select count(*) from users_users");
        // The snapshot puts back the articles and categories that btn_del empties, which other
        // tests need.
        using (Db.Snapshot())
        {
            await web.Submit("btn_del");
            Assert.Equal(0L, Db.Scalar("select count(*) from kb_news"));
            Assert.Equal(0L, Db.Scalar("select count(*) from kb_cat"));
            // User rows and their roles must survive the clear.
            Assert.Equal(users, Db.Scalar("select count(*) from users_users"));
            Assert.True((long)Db.Scalar("select count(*) from users_usersinroles") > 0);

            // Dropping a table lets the test show that btn_install recreates missing tables while
            // leaving user rows alone.
            Db.Exec("drop table kb_tags");
            await web.Submit("btn_install");
            Assert.Contains("操作成功", web.Html);
            Assert.Equal(1L, Db.Scalar("select count(*) from sqlite_master where name='kb_tags'"));
            Assert.Equal(users, Db.Scalar("select count(*) from users_users"));
        }
    }
}
