namespace Kbase.Tests;

/// <summary>For tests whose pages rewrite the site's settings files: each test puts them back as they were.</summary>
public abstract class SiteFiles : IDisposable
{
    static readonly string[] Files = { "web.config", "app_data/email.xml", "app_data/home.html", "app_data/qywx_config.xml", "app_data/dd_config.xml" };
    readonly Dictionary<string, byte[]> saved = Files.Where(f => File.Exists(Path.Combine(Paths.Site, f))).ToDictionary(f => f, f => File.ReadAllBytes(Path.Combine(Paths.Site, f)));

    public void Dispose()
    {
        foreach (var (f, bytes) in saved)
            if (!File.ReadAllBytes(Path.Combine(Paths.Site, f)).SequenceEqual(bytes)) File.WriteAllBytes(Path.Combine(Paths.Site, f), bytes);
    }
}
