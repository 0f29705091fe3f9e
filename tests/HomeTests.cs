/*
 * Checks the site's entry pages as an anonymous visitor: the root redirect, the knowledge base
 * front page built around app_data/home.html, and a page that writes pinyin first letters.
 */
namespace Kbase.Tests;

public class HomeTests
{
    [Fact]
    public async Task RootSendsTheBrowserToTheKnowledgeBase()
    {
        var web = new Web();
        await web.Get("default.aspx", follow: false);
        Assert.Equal(Web.Root + "kbase/default.aspx", web.Location);
    }

    [Fact]
    public async Task FrontPageShowsHomeHtmlAndTheSignInLinkToAVisitor()
    {
        var html = await new Web().Get("kbase/default.aspx");
        Assert.Contains(File.ReadAllText(Path.Combine(Paths.Site, "app_data/home.html")).Trim(), html);
        // The sign-in link returns the visitor to the front page after login.
        Assert.Contains("login.aspx?ReturnUrl=%2fdefault.aspx\">登录", html);
        Assert.DoesNotContain("logout.aspx", html);
    }

    [Fact]
    public async Task PinyinPageWritesFirstLetters()
    {
        var html = await new Web().Get("Default.aspx");
        Assert.StartsWith(".NH", html);
    }
}
