/*
 * Drives the site's account pages end to end over HTTP: signing in and out, the profile form,
 * password recovery by mail, avatar upload and cropping, and the guard on admin pages. Each test
 * uses its own Web client, either signed in or a fresh visitor, and submits forms by naming the
 * button and the field values to override. It then checks the returned HTML, the redirect target,
 * and the stored rows. Users are added under names unique to each test and signed in with "pw", so
 * tests don't share accounts.
 */
using System.Text.RegularExpressions;

namespace Kbase.Tests;

public class AccountTests
{
    [Fact]
    public async Task RightPasswordSignsInWrongPasswordIsRefused()
    {
        var web = await Web.SignIn("admin", "admin");
        Assert.True(web.SignedIn);
        // The exact label markup pins that the header shows the signed-in name, not just that the
        // word appears somewhere.
        Assert.Contains("<span id=\"lbl_user\">admin</span>", await web.Get("kbase/default.aspx"));

        var bad = await Web.SignIn("admin", "wrong");
        Assert.False(bad.SignedIn);
        // A separate client makes the failed attempt, so the earlier successful sign-in can't mask
        // it. The page must show the wrong-username-or-password message.
        Assert.Contains("用户名或者密码错误", bad.Html);
    }

    [Fact]
    public async Task LogoutEndsTheSignInAndGoesHome()
    {
        var web = await Web.SignIn();
        // follow: false leaves the redirect unfollowed, so Location can be compared with the
        // site's home page.
        await web.Get("logout.aspx", follow: false);
        Assert.Equal(Web.Root + "default.aspx", web.Location);
        // After logout the same client sees the login link and no user label, which shows the
        // session no longer signs it in.
        Assert.Contains("登录</a>", await web.Get("kbase/default.aspx"));
        Assert.DoesNotContain("lbl_user", web.Html);
    }

    [Fact]
    public async Task ProfileSendsVisitorsToLoginAndSavesEveryField()
    {
        var visitor = new Web();
        await visitor.Get("myprofile.aspx", follow: false);
        Assert.Equal(Web.Root + "login.aspx", visitor.Location);

        Db.AddUser("profile1");
        var web = await Web.SignIn("profile1", "pw");
        await web.Get("myprofile.aspx");
        // "on" is what a ticked checkbox posts. The last assertion checks that it reaches ismgr.
        await web.Submit("submit", new() { ["address"] = "长安街1号", ["mobile"] = "13800000000", ["fax"] = "010-1", ["company"] = "某公司", ["cb_ismgr"] = "on" });
        Assert.Contains("更新成功", web.Html);
        var html = await web.Get("myprofile.aspx");
        Assert.Contains("value=\"长安街1号\"", html);
        Assert.Contains("value=\"13800000000\"", html);
        Assert.Contains("value=\"某公司\"", html);
        // 1L, not 1, because Assert.Equal compares the boxed scalar by type as well as value.
        Assert.Equal(1L, Db.Scalar("select ismgr from users_users where username='profile1'"));
    }

    [Fact]
    public async Task PasswordRecoveryMailsAWorkingLink()
    {
        Db.AddUser("forgetful", "forgetful@example.com");
        // Taken a second before the request, so a mail sent during it is not earlier than this
        // bound even if times are rounded.
        var start = DateTime.UtcNow.AddSeconds(-1);
        var web = new Web();
        await web.Get("get_password.aspx");
        await web.Submit("btn_getpassword", new() { ["myemail"] = "forgetful@example.com" });
        Assert.Contains("系统已经把账户发送到您的邮件里", web.Html);
        var mail = await Mail.WaitFor("forgetful@example.com", start);
        Assert.NotNull(mail);
        // The pattern stops at a space, '<' or quote so surrounding text or markup is left out,
        // and it needs digits for both uid and code. No match gives an empty Value, which the next
        // line rejects.
        var link = Regex.Match(mail, @"http://[^ <""]*chagepwd\.aspx\?uid=\d+&code=\d+").Value;
        Assert.NotEqual("", link);

        await web.Get(link);
        await web.Submit("btn_save", new() { ["txt_pwd"] = "newpw" });
        Assert.Contains("密码已修改", web.Html);
        Assert.True((await Web.SignIn("forgetful", "newpw")).SignedIn);

        // Opening the same link after the password was changed must be refused, so a recovery code
        // works only once.
        await web.Get(link);
        Assert.Contains("链接无效或已过期", web.Html);
    }

    [Fact]
    public async Task PasswordRecoveryRefusesUnknownAndMalformedAddresses()
    {
        // An unknown address and one without '@' must produce the same message.
        foreach (var address in new[] { "nobody@example.com", "no-at-sign" })
        {
            var web = new Web();
            await web.Get("get_password.aspx");
            await web.Submit("btn_getpassword", new() { ["myemail"] = address });
            Assert.Contains("该邮件对应的账户不存在或者系统发生错误", web.Html);
        }
    }

    [Fact]
    public async Task OldRecoveryCodeIsRefused()
    {
        long uid = Db.AddUser("late");
        // The code row is written directly with a timestamp two days old, which skips the mail
        // step and tests only the expiry check.
        Db.Exec("insert into users_getpwd(uid,display,createdate) values(@u,'123456',datetime('now','localtime','-2 days'))", ("@u", uid));
        var web = new Web();
        await web.Get($"chagepwd.aspx?uid={uid}&code=123456");
        Assert.Contains("链接无效或已过期", web.Html);
    }

    [Fact]
    public async Task UploadedPictureIsCroppedTo200SquareAndBecomesTheAvatar()
    {
        Db.AddUser("pictured");
        var web = await Web.SignIn("pictured", "pw");
        await web.Get("admin/Upload.aspx?self=1");
        var form = new MultipartFormDataContent();
        // The page's current form fields are copied into the multipart body, so the upload posts
        // back like the browser form.
        foreach (var kv in web.Fields()) form.Add(new StringContent(kv.Value), kv.Key);
        form.Add(new StringContent("上传"), "Button1");
        form.Add(new ByteArrayContent(Picture.Bmp(400, 300)), "f", "face.bmp");
        await web.Post("admin/Upload.aspx?self=1", form);
        Assert.Contains("upload2.aspx?self=1", web.Url);
        // The box from (10,20) to (260,220) is 250 by 200, not square. The avatar must still come
        // out 200 by 200, so the page scales the crop to that fixed size.
        await web.Submit("Button1", new() { ["x1"] = "10", ["y1"] = "20", ["x2"] = "260", ["y2"] = "220" });
        Assert.Contains("操作成功", web.Html);
        var avtor = (string)Db.Scalar("select avtor from users_users where username='pictured'");
        Assert.EndsWith(".jpg", avtor);
        // The stored path starts with '/', which is trimmed off. Otherwise Path.Combine would
        // treat it as rooted and drop the site folder.
        var (w, h) = Picture.JpegSize(File.ReadAllBytes(Path.Combine(Paths.Site, avtor.TrimStart('/'))));
        Assert.Equal((200, 200), (w, h));
    }

    [Fact]
    public async Task AdminPageSendsOtherUsersToDeny()
    {
        Db.AddUser("plain");
        var web = await Web.SignIn("plain", "pw");
        await web.Get("admin/UserDeptReset.aspx", follow: false);
        // A signed-in user without admin rights goes to deny.aspx, not to the login page.
        Assert.Equal(Web.Root + "deny.aspx", web.Location);
    }
}
