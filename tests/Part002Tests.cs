/*
 * Tests the SitemapWriter1 classes, whose ProcessBaseFolder reads its settings from the working
 * folder. Each test therefore enters a fresh working folder and saves settings there before
 * scanning. The "WorkingFolder" collection makes xUnit run these tests one after another with
 * ProgramTests, because both change the process-wide current directory. Results are root-relative
 * paths, plus index and escaping checks on the written files.
 */
using System;
using System.IO;
using Xunit;

/// <summary>
/// SitemapWiz.Part002, as a caller joins its classes. ProcessBaseFolder reads SitemapWizSettings.json
/// from the working folder to learn where to write.
/// </summary>
[Collection("WorkingFolder")]
public class Part002Tests
{
    /// <summary>
    /// The folder switch must come before Save so the settings file lands in a new working folder.
    /// The relative SitemapFileName still ends up in root, as the write test checks.
    /// </summary>
    static SitemapWriter1.MySettings SaveSettings(string root)
    {
        TestTree.EnterNewFolder();
        SitemapWriter1.MySettings settings = new SitemapWriter1.MySettings
        {
            SiteURL = "http://site.example/",
            RootFolder = root,
            SitemapFileName = "sitemap.xml",
            depth = 6
        };
        settings.Save();
        return settings;
    }

    [Fact]
    public void SettingsSaveLoadAndToString()
    {
        SaveSettings("/srv/site");

        SitemapWriter1.MySettings loaded = SitemapWriter1.MySettings.Load();

        // ToString prints tab-indented name/value lines, and depth appears under the label
        // "intlevels".
        Assert.Equal("\tSiteURL http://site.example/" + Environment.NewLine + "\tRootFolder /srv/site" + Environment.NewLine +
            "\tSitemapFileName sitemap.xml" + Environment.NewLine + "\tintlevels 6" + Environment.NewLine, loaded.ToString());
    }

    [Fact]
    public void ProcessBaseFolderWritesSitemapAndIndexIntoRootFolder()
    {
        string root = TestTree.Make(TestTree.Site);
        // The ampersand in this name checks that the XML escapes it to &amp;.
        File.WriteAllText(Path.Combine(root, "a&b.html"), "");
        SaveSettings(root);
        SitemapWriter1.Sitemap sitemap = new SitemapWriter1.Sitemap();

        // The empty exclusion list still lets /images/x.html reach the file list. The counters
        // come out as three found and four indexed, and one sitemap entry is the SiteURL with a
        // "?h=" query.
        sitemap.ProcessBaseFolder(root, 6, new string[0], new[] { ".html", ".htm" });

        string xml = sitemap.GetSitemap();
        Assert.StartsWith("<?xml version=\"1.0\" encoding=\"UTF-8\"?><!-- Sitemap Generator results for " + root, xml);
        Assert.Contains(Environment.NewLine + "     <loc>/docs/a.htm</loc>" + Environment.NewLine + "     <lastmod>", xml);
        Assert.Contains("<loc>/index.html</loc>", xml);
        Assert.Contains("<loc>/a&amp;b.html</loc>", xml);
        Assert.Contains("<loc>http://site.example/?h=", xml);
        Assert.EndsWith("</url></urlset>", xml);
        Assert.Contains("/images/x.html->", sitemap.GetFilelist());
        Assert.Equal(4, sitemap.GetIndexedURLs());
        Assert.Equal(3, sitemap.GetFoundURLs());
        Assert.Equal(3, sitemap.GetFoundFolders());
        // The same XML is saved as root/sitemap.xml. A sitemap_index.xml beside it points at
        // SiteURL plus the sitemap file name.
        Assert.Equal(xml, File.ReadAllText(Path.Combine(root, "sitemap.xml")));
        Assert.Contains("<loc>http://site.example/sitemap.xml</loc>", File.ReadAllText(Path.Combine(root, "sitemap_index.xml")));
    }

    [Fact]
    public void WithoutASettingsFileTheFailedWriteReachesTheCaller()
    {
        string root = TestTree.Make(TestTree.Site);
        TestTree.EnterNewFolder();

        // With no settings file in the new working folder, the write fails, and the
        // ArgumentNullException escapes ProcessBaseFolder.
        Assert.Throws<ArgumentNullException>(() => new SitemapWriter1.Sitemap().ProcessBaseFolder(root, 6, new string[0], new[] { ".html" }));
    }

    [Fact]
    public void DepthAndExcludedFoldersApplyToEachFolderAlone()
    {
        string root = TestTree.Make(TestTree.Site);
        SaveSettings(root);
        SitemapWriter1.Sitemap sitemap = new SitemapWriter1.Sitemap();

        // Here the excluded folder is given as a full path. Depth 2 stops before docs/deep, so
        // only a.htm and index.html are indexed, with the subfolder entry listed first.
        sitemap.ProcessBaseFolder(root, 2, new[] { Path.Combine(root, "images") }, new[] { ".html", ".htm", ".PDF" });

        Assert.StartsWith("/docs/a.htm->", sitemap.GetFilelist());
        Assert.Contains("/index.html->", sitemap.GetFilelist());
        Assert.Equal(2, sitemap.GetIndexedURLs());
    }

    [Fact]
    public void ExtensionsMatchExactlyAndWebConfigIsSkipped()
    {
        string root = TestTree.Make(TestTree.Site);
        File.WriteAllText(Path.Combine(root, "web.config"), "");
        SaveSettings(root);
        SitemapWriter1.Sitemap sitemap = new SitemapWriter1.Sitemap();

        // Extensions match exactly. ".pdf" misses b.PDF, and web.config is skipped despite
        // ".config", so style.css is the single indexed file out of five found.
        sitemap.ProcessBaseFolder(root, 6, new string[0], new[] { ".pdf", ".css", ".config" });

        Assert.StartsWith("/style.css->", sitemap.GetFilelist());
        Assert.Equal(1, sitemap.GetIndexedURLs());
        Assert.Equal(5, sitemap.GetFoundURLs());

        SitemapWriter1.Sitemap all = new SitemapWriter1.Sitemap();
        // With no extension list, b.PDF is listed, yet web.config is still left out.
        all.ProcessBaseFolder(root, 6, new string[0]);
        Assert.Contains("/docs/deep/b.PDF->", all.GetFilelist());
        Assert.DoesNotContain("web.config", all.GetFilelist());
    }
}
