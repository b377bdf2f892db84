/*
 * Holds the crawler's configuration as public fields with built-in defaults and persists it as
 * JSON through the generic AppSettings base. Load returns a fresh default instance when the file
 * is missing and otherwise the deserialized one, and Save writes an instance back over the file.
 * ToString renders the same fields as indented JSON-style text by hand, for display.
 * DEFAULT_FILENAME is a bare file name, so loading and saving resolve it against the current
 * working directory.
 */
using System.Collections.Generic;
using System.IO;

public class MySettings : AppSettings<MySettings>
{
    public string SiteURL = "http://www.sample-site.example/";
    public string RootFolder = @"C:\Users\SampleUser\Documents\hosting\sample-site";
    public string SitemapFileName = @"C:\Users\SampleUser\Documents\hosting\sample-site\sitemap.xml";
    /// <summary>
    /// How many folder levels below RootFolder the crawl may enter; 6 means the root plus six
    /// nested levels.
    /// </summary>
    public int depth = 6;
    /// <summary>
    /// Each file's extension is lowercased, dot included, and matched against these entries as
    /// stored, so entries need a leading dot and lower case.
    /// </summary>
    public List<string> IncludeExtensions = new List<string>() { ".htm", ".html", ".pdf", ".txt", ".rar", ".zip" };
    public List<string> ExcludeFolders = new List<string>() { "images", "img", "scripts", "js", "css", "documents", "reprints" };
    /// <summary>
    /// Bare file names, matched exactly and case-sensitively in any folder, after a file has passed
    /// the extension filter.
    /// </summary>
    public List<string> ExcludeFiles = new List<string>() { "google0000000000000000.html", "fsg2c635.txt", "robots.txt" };

    public const string DEFAULT_FILENAME= "SitemapWizSettings.json";

    public override string ToString()
    {
        // Each item ends in ",\n" and the last two characters are then cut: [".htm"] becomes the
        // quoted ".htm" followed by a newline, with no comma. An empty list stays empty and only
        // gets the newline.
        string inclExt = "";
        foreach (string s in IncludeExtensions)
            inclExt += "        \"" + s + "\"" + ",\n";

        // remove last character (newline) and previous (comma)
        if (inclExt.Length >= 2)
            inclExt = inclExt.Remove(inclExt.Length - 2, 2);
        inclExt += "\n";

        // et cetera for ExcludeFolders & ExcludeFiles
        string exclFol = "";
        foreach (string s in ExcludeFolders)
            exclFol += "        \"" + s + "\"" + ",\n";

        // remove last character (newline) and previous (comma)
        if (exclFol.Length >= 2)
            exclFol = exclFol.Remove(exclFol.Length - 2, 2);
        exclFol += "\n";
        string exclFil = "";
        foreach (string s in ExcludeFiles)
            exclFil += "        \"" + s + "\"" + ",\n";

        // remove last character (newline) and previous (comma)
        if (exclFil.Length >= 2)
            exclFil = exclFil.Remove(exclFil.Length - 2, 2);
        exclFil += "\n";

        // depth is written as a quoted string, e.g. "6", and the other values are inserted as they
        // stand.
        string settings = "{\n" +
                "    \"DEFAULT_FILENAME\" : \"" + DEFAULT_FILENAME + "\",\n" +
                 "    \"SiteURL\" : \"" + SiteURL + "\",\n" +
                 "    \"RootFolder\" : \"" + RootFolder + "\",\n" +
                 "    \"SitemapFileName\" : \"" + SitemapFileName + "\",\n" +
                 "    \"depth\" : \"" + depth.ToString() + "\",\n" +
                 "    \"IncludeExtensions\" : [\n" + inclExt + "    ],\n" +

                 "    \"ExcludeFolders\" : [\n" + exclFol + "    ],\n" +

                 "    \"ExcludeFiles\" : [\n" + exclFil + "    ]\n" +

                 "}\n";

        return settings;
    }
}

public class AppSettings<T> where T : new()
{
    public void Save(string fileName = MySettings.DEFAULT_FILENAME)
    {
        // Serializes the instance it is called on, so a MySettings instance writes its own fields.
        File.WriteAllText(fileName, (new Nancy.Json.JavaScriptSerializer()).Serialize(this));
    }

    public static void Save(T pSettings, string fileName = MySettings.DEFAULT_FILENAME)
    {
        File.WriteAllText(fileName, (new Nancy.Json.JavaScriptSerializer()).Serialize(pSettings));
    }

    public static T Load(string fileName = MySettings.DEFAULT_FILENAME)
    {
        // Starts from a default instance so that a missing file yields defaults rather than null.
        T t = new T();
        if (File.Exists(fileName))
            t = (new Nancy.Json.JavaScriptSerializer()).Deserialize<T>(File.ReadAllText(fileName));
        return t;
    }
}
