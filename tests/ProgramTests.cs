/*
 * Covers the top-level Sitemap, MySettings and AppSettings<MySettings>, as the program's menu jobs
 * use them. Scan writes a JSON settings file into the tree, loads it through AppSettings and hands
 * it to the Sitemap constructor, which performs the scan with no further call. Entries are full
 * URLs under SiteURL. Other tests save and reload settings in a fresh working folder and check how
 * a URL's age sets its priority and changefreq.
 */
using System;
using System.IO;
using Xunit;

/// <summary>
/// 003, the program: each menu job as Program.Main joins AppSettings, MySettings and Sitemap.
/// </summary>
[Collection("WorkingFolder")]
public class ProgramTests
{
    /// <summary>
    /// The extensions argument is spliced into the JSON array as raw text, so each item needs its
    /// own quotes. Folder "images" and file "robots.txt" are always excluded.
    /// </summary>
    static Sitemap Scan(string root, int depth = 6, string extensions = "\".htm\",\".html\",\".pdf\",\".txt\"")
    {
        string file = Path.Combine(root, "settings.json");
        File.WriteAllText(file, "{\"SiteURL\":\"http://site.example/\",\"RootFolder\":\"" + root + "\",\"SitemapFileName\":\"" +
            Path.Combine(root, "sitemap.xml") + "\",\"depth\":" + depth + ",\"IncludeExtensions\":[" + extensions +
            "],\"ExcludeFolders\":[\"images\"],\"ExcludeFiles\":[\"robots.txt\"]}");
        return new Sitemap(AppSettings<MySettings>.Load(file));
    }

    [Fact]
    public void StartScansTheRootFolderOfTheLoadedSettings()
    {
        Sitemap sitemap = Scan(TestTree.Make(TestTree.Site));

        Assert.Equal(6, sitemap.GetFoundURLs());
        Assert.Equal(3, sitemap.GetIndexedURLs());
        Assert.Equal(3, sitemap.GetFoundFolders());
        Assert.Equal(2, sitemap.GetIndexedFolders());
        // "Images" is dropped too, so folder exclusion ignores case.
        Assert.Equal("http://site.example/index.html\n", Scan(TestTree.Make("index.html", "Images/x.html")).GetFilelist());
    }

    [Fact]
    public void ShowSitemapAddsHeaderAndRootEntryOnce()
    {
        Sitemap sitemap = Scan(TestTree.Make(TestTree.Site));

        string xml = sitemap.GetSitemap();

        Assert.StartsWith("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>\n<!-- Sitemap for http://site.example/ generated at ", xml);
        // GetSitemap adds header comments and one entry for SiteURL itself. That raises the counts
        // from 6 found and 3 indexed to 7 and 4, and a second call returns the same text without
        // adding it again.
        Assert.Contains("<!-- 4 URLs in 2 folders match the indexing criteria -->\n<!-- 3 additional URLs", xml);
        Assert.Contains(">\n  <url>\n    <loc>http://site.example/</loc>", xml);
        Assert.Contains("<loc>http://site.example/docs/deep/b.PDF</loc>", xml);
        Assert.DoesNotContain("robots.txt", xml);
        Assert.DoesNotContain("images/x.html", xml);
        Assert.EndsWith("</urlset>\n", xml);
        Assert.Equal(xml, sitemap.GetSitemap());
        Assert.Equal(7, sitemap.GetFoundURLs());
        Assert.Equal(4, sitemap.GetIndexedURLs());
        Assert.Contains("<loc>http://site.example/a&amp;b.html</loc>", Scan(TestTree.Make("a&b.html")).GetSitemap());
    }

    [Fact]
    public void ShowFileListGivesOneUrlALine()
    {
        Sitemap sitemap = Scan(TestTree.Make(TestTree.Site));

        // Each URL ends with "\n", so three URLs split into four parts, the last one empty.
        string[] list = sitemap.GetFilelist().Split('\n');

        Assert.Equal(4, list.Length);
        Assert.Contains("http://site.example/index.html", list);
        Assert.Contains("http://site.example/docs/a.htm", list);
        Assert.Contains("http://site.example/docs/deep/b.PDF", list);
    }

    [Fact]
    public void SaveDefaultConfigurationWritesTheDefaults()
    {
        TestTree.EnterNewFolder();

        new MySettings().Save(MySettings.DEFAULT_FILENAME);
        MySettings loaded = AppSettings<MySettings>.Load(MySettings.DEFAULT_FILENAME);

        Assert.Equal(new MySettings().ToString(), loaded.ToString());
        // A new MySettings defaults to depth 6, and Save followed by Load keeps every default.
        Assert.Equal(6, loaded.depth);
    }

    [Fact]
    public void ReloadAndShowConfigurationReadTheChangedFile()
    {
        TestTree.EnterNewFolder();
        MySettings settings = new MySettings();
        settings.Save(MySettings.DEFAULT_FILENAME);
        settings.SiteURL = "http://changed.example/";
        settings.depth = 2;
        settings.ExcludeFiles.Clear();
        settings.Save(MySettings.DEFAULT_FILENAME);

        string shown = AppSettings<MySettings>.Load(MySettings.DEFAULT_FILENAME).ToString();

        // ToString prints indented JSON with " : " separators and the number as a quoted string.
        // The cleared ExcludeFiles shows as an array with a blank line inside, and the default
        // IncludeExtensions run from ".htm" to ".zip".
        Assert.Contains("    \"SiteURL\" : \"http://changed.example/\",\n", shown);
        Assert.Contains("    \"depth\" : \"2\",\n", shown);
        Assert.Contains("    \"IncludeExtensions\" : [\n        \".htm\",\n", shown);
        Assert.Contains("        \".zip\"\n    ],\n    \"ExcludeFolders\"", shown);
        Assert.Contains("    \"ExcludeFiles\" : [\n\n    ]\n}\n", shown);
    }

    [Fact]
    public async System.Threading.Tasks.Task WriteSitemapSavesToSitemapFileNameOrFails()
    {
        string root = TestTree.Make(TestTree.Site);
        Sitemap sitemap = Scan(root);
        MySettings settings = AppSettings<MySettings>.Load(Path.Combine(root, "settings.json"));

        await Sitemap.SaveSitemapAsync(settings, sitemap.GetSitemap());

        Assert.Equal(sitemap.GetSitemap(), File.ReadAllText(settings.SitemapFileName));
        settings.SitemapFileName = Path.Combine(root, "missing", "sitemap.xml");
        // A missing folder in SitemapFileName is not created, and the awaited call throws
        // DirectoryNotFoundException.
        await Assert.ThrowsAsync<DirectoryNotFoundException>(() => Sitemap.SaveSitemapAsync(settings, ""));
    }

    [Theory]
    [InlineData(400, "0.3", "yearly")]
    [InlineData(100, "0.5", "monthly")]
    [InlineData(10, "0.6", "weekly")]
    [InlineData(3, "0.7", "daily")]
    [InlineData(0.5, "0.9", "hourly")]
    [InlineData(-2, "0.9", "hourly")]
    public void PriorityAndChangefreqFollowTheAge(double days, string priority, string changefreq)
    {
        Sitemap sitemap = Scan(TestTree.Make());

        // Age sets both tags. For example, 400 days gives 0.3 yearly, 100 gives 0.5 monthly, 10
        // gives 0.6 weekly and 3 gives 0.7 daily. Half a day, or a future date, gives 0.9 hourly.
        sitemap.AddUrl("http://site.example/a.html", DateTime.Now.AddDays(-days));

        Assert.Contains("<loc>http://site.example/a.html</loc>\n    <lastmod>" + DateTime.Now.AddDays(-days).ToString("yyyy-MM-dd") +
            "</lastmod>\n    <priority>" + priority + "</priority>\n    <changefreq>" + changefreq + "</changefreq>", sitemap.GetSitemap());
    }

    [Fact]
    public void DepthZeroListsTheBaseFilesAndEntersNoSubfolder()
    {
        // Depth 0 still lists index.html from the base folder. Two folders are counted as found,
        // none as indexed.
        Sitemap sitemap = Scan(TestTree.Make(TestTree.Site), 0);

        Assert.Equal("http://site.example/index.html\n", sitemap.GetFilelist());
        Assert.Equal(2, sitemap.GetFoundFolders());
        Assert.Equal(0, sitemap.GetIndexedFolders());
    }

    [Fact]
    public void ExtensionsMatchOnlyInLowercaseWithTheirDot()
    {
        // "html" lacks its dot and ".HTM" is uppercase, so nothing matches and the list is empty.
        Sitemap sitemap = Scan(TestTree.Make(TestTree.Site), 6, "\"html\",\".HTM\"");

        Assert.Equal("", sitemap.GetFilelist());
    }
}
