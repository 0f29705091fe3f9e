/*
 * Loads the knowledge base navigation JSON anonymously and checks that the seeded manual, its
 * category and an article are linked through pId, with the article marked as not a category.
 */
using System.Text.Json;

namespace Kbase.Tests;

public class NavTests
{
    [Fact]
    public async Task NavReturnsTheSeededTreeFromTheDatabase()
    {
        var items = JsonDocument.Parse(await new Web().Get("kbase/nav.aspx")).RootElement.EnumerateArray().ToList();
        var root = items.Single(x => x.GetProperty("name").GetString() == "产品手册");
        var cat = items.Single(x => x.GetProperty("name").GetString() == "入门");
        var article = items.Single(x => x.GetProperty("name").GetString() == "快速开始");
        Assert.Equal(root.GetProperty("id").GetInt32(), cat.GetProperty("pId").GetInt32());
        Assert.Equal(0, article.GetProperty("iscat").GetInt32());
        Assert.Equal(cat.GetProperty("id").GetInt32(), article.GetProperty("pId").GetInt32());
    }
}
