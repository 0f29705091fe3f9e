/*
 * Walks up from the test binaries to the folder holding Kbase.csproj; Site is that folder's site
 * subfolder.
 */
namespace Kbase.Tests;

static class Paths
{
    public static readonly string Repo = FindRepo();
    public static readonly string Site = Path.Combine(Repo, "site");

    static string FindRepo()
    {
        var d = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(d.FullName, "Kbase.csproj"))) d = d.Parent;
        return d.FullName;
    }
}
