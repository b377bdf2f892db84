/*
 * Exercises the settings and sitemap classes reached through the Part001 alias, as a caller
 * combines them. Each test builds its own temp tree with TestTree.Make, so no state is shared
 * between tests. Scan tests call ProcessBaseFolder and then read the results back through
 * GetSitemap, GetFilelist and the four counters. The Settings helper gives a fully filled settings
 * object for the JSON round trip and for SaveSitemapAsync.
 */
extern alias Part001;
using System;
using System.IO;
using Xunit;
using Settings001 = Part001::MySettings;
using Sitemap001 = Part001::Sitemap;

/// <summary>
/// SitemapWiz.Part001, as a caller joins its settings and sitemap classes.
/// </summary>
public class Part001Tests
{
    /// <summary>
    /// SitemapFileName lies inside root, so SaveSitemapAsync writes into the temp tree. The list
    /// values are checked only through the JSON text.
    /// </summary>
    static Settings001 Settings(string root) => new Settings001
    {
        SiteURL = "http://site.example/",
        RootFolder = root,
        SitemapFileName = Path.Combine(root, "sitemap.xml"),
        depth = 6,
        IncludeExtensions = new() { ".html", ".htm", ".pdf" },
        ExcludeFolders = new() { "images" },
        ExcludeFiles = new() { "robots.txt" }
    };

    [Fact]
    public void SettingsSaveLoadAndToStringGiveTheSameJson()
    {
        string root = TestTree.Make();
        Settings001 settings = Settings(root);
        string file = Path.Combine(root, Settings001.DEFAULT_FILENAME);

        settings.Save(file);

        // Save must write exactly the ToString text, and Load must give it back unchanged. The
        // next check pins the compact JSON form, with no spaces inside the arrays.
        Assert.Equal(settings.ToString(), File.ReadAllText(file));
        Assert.Equal(settings.ToString(), Settings001.Load(file).ToString());
        Assert.Contains("\"ExcludeFolders\":[\"images\"]", settings.ToString());
    }

    [Fact]
    public void ScanFillsSitemapFilelistAndCounters()
    {
        string root = TestTree.Make(TestTree.Site);
        Sitemap001 sitemap = new Sitemap001();

        // Of the six TestTree.Site files, robots.txt and style.css fail the extension list and
        // images/x.html is dropped with its folder. That leaves index.html, docs/a.htm and
        // docs/deep/b.PDF, and b.PDF matches ".pdf" despite its case.
        sitemap.ProcessBaseFolder(root, 6, new[] { "images" }, new[] { ".html", ".htm", ".pdf" });

        string xml = sitemap.GetSitemap();
        Assert.StartsWith("<?xml version=\"1.0\"?><urlset xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" " +
            "xsi:schemaLocation=\"http://www.sitemaps.org/schemas/sitemap/0.9 http://www.sitemaps.org/schemas/sitemap/0.9/sitemap.xsd\" xmlns=\"http://www.sitemaps.org/schemas/sitemap/0.9\">", xml);
        // The loc holds the local file path, not a URL. The lastmod is today because the files
        // were just written.
        Assert.Contains("<url><loc>" + Path.Combine(root, "index.html") + "</loc><lastmod>" +
            DateTime.Now.ToString("yyyy-MM-dd") + "</lastmod><changefreq>monthly</changefreq></url>", xml);
        // Deeper folders come first: b.PDF, then a.htm, then the base folder's index.html, each
        // ending in "\n".
        Assert.Equal(Path.Combine(root, "docs/deep/b.PDF") + "\n" + Path.Combine(root, "docs/a.htm") + "\n" +
            Path.Combine(root, "index.html") + "\n", sitemap.GetFilelist());
        Assert.Equal(3, sitemap.GetFoundURLs());
        // With images excluded, three folders are found (root, docs, deep), but only two are
        // counted as indexed.
        Assert.Equal(3, sitemap.GetFoundFolders());
        Assert.Equal(3, sitemap.GetIndexedURLs());
        Assert.Equal(2, sitemap.GetIndexedFolders());
    }

    [Fact]
    public async System.Threading.Tasks.Task SaveSitemapAsyncWritesSitemapFileNameOrFails()
    {
        Settings001 settings = Settings(TestTree.Make());

        await Sitemap001.SaveSitemapAsync(settings, "<urlset />");

        Assert.Equal("<urlset />", File.ReadAllText(settings.SitemapFileName));
        settings.SitemapFileName = Path.Combine(settings.RootFolder, "missing", "sitemap.xml");
        // The missing parent folder is not created, and the DirectoryNotFoundException reaches the
        // awaiting caller.
        await Assert.ThrowsAsync<DirectoryNotFoundException>(() => Sitemap001.SaveSitemapAsync(settings, "<urlset />"));
    }

    [Fact]
    public void FoldersAndExtensionsMatchTheEndOfThePathIgnoringCase()
    {
        string root = TestTree.Make(TestTree.Site);
        Sitemap001 sitemap = new Sitemap001();

        // Matching is by case-insensitive ending. "GES" ends "images" and "EEP" ends "deep", while
        // "HTML" and "HTM" end ".html" and ".htm". So b.PDF goes with deep, and only root and docs
        // are found.
        sitemap.ProcessBaseFolder(root, 6, new[] { "GES", "EEP" }, new[] { "HTML", "HTM" });

        Assert.Equal(Path.Combine(root, "docs/a.htm") + "\n" + Path.Combine(root, "index.html") + "\n", sitemap.GetFilelist());
        Assert.Equal(2, sitemap.GetFoundFolders());
    }

    [Fact]
    public void NullListsKeepEveryFolderAndFile()
    {
        Sitemap001 sitemap = new Sitemap001();

        // Omitting both lists keeps all six files and all four folders, images included.
        sitemap.ProcessBaseFolder(TestTree.Make(TestTree.Site), 6);

        Assert.Equal(6, sitemap.GetFoundURLs());
        Assert.Equal(4, sitemap.GetFoundFolders());
    }

    [Theory]
    [InlineData(1, 1, 1)]
    [InlineData(2, 3, 3)]
    public void DepthCountsTheBaseFolderAsOneLevel(int depth, int folders, int files)
    {
        Sitemap001 sitemap = new Sitemap001();

        sitemap.ProcessBaseFolder(TestTree.Make(TestTree.Site), depth, null, new[] { ".html", ".htm", ".pdf" });

        Assert.Equal(folders, sitemap.GetFoundFolders());
        Assert.Equal(files, sitemap.GetFoundURLs());
    }
}
