/*
 * Walks a local folder tree and collects file paths with their last-write times, then renders them
 * as a sitemap XML string or a newline-separated list. ProcessBaseFolder resets the shared
 * dictionary and counters, and the recursion then fills them through AddUrl. GetSitemap and
 * GetFilelist only read that dictionary, so they reflect the latest scan. SaveSitemapAsync writes
 * a finished sitemap string on a thread-pool task.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;

/// <summary>
/// Hold the Sitemap entries and manage
/// </summary>
public class Sitemap
{
    /// <summary>
    /// Initialize the sitemap
    /// </summary>
    private void Init()
    {
        urls.Clear();
        indexedUrls = 0;
        indexedFolders = 0;
        visitedFolders = 0;
        visitedUrls = 0;
    }



    /// <summary>
    /// Add a new URL/Date facet
    /// </summary>
    /// <param name="url"></param>
    /// <param name="date"></param>
    public void AddUrl(string url, DateTime date)
    {
        // Keying by path keeps one entry per path, and a repeated path overwrites its date.
        // visitedUrls still grows on every call, so the found count can exceed the number of
        // entries.
        urls[url] = date;
        visitedUrls++;
    }


    /// <summary>
    /// Return how many urls are found in total
    /// </summary>
    /// <returns></returns>
    public int GetFoundURLs()
    {
        return visitedUrls;
    }

    /// <summary>
    /// Return how many urls are indexed
    /// </summary>
    /// <returns></returns>
    public int GetIndexedURLs()
    {
        return indexedUrls;
    }


    /// <summary>
    /// Return how many folders are found in total
    /// </summary>
    /// <returns></returns>
    public int GetFoundFolders()
    {
        return visitedFolders;
    }

    /// <summary>
    /// Return how many folders are indexed
    /// </summary>
    /// <returns></returns>
    public int GetIndexedFolders()
    {
        return indexedFolders;
    }

    /// <summary>
    /// Start a recursive process from the base folder.
    /// Populate the sitemap      
    /// </summary>
    /// <param name="baseFolder"></param>
    /// <param name="depth"></param>
    /// <param name="excludedFolders"></param>
    /// <param name="includedFileExtensions"></param>
    public void ProcessBaseFolder(string baseFolder, int depth, string[] excludedFolders = null, string[] includedFileExtensions = null)
    {
        this.Init();
        GetFilesAndFolders(baseFolder, depth, excludedFolders, includedFileExtensions);
    }



    public string GetSitemap()
    {
        XmlDocument doc = new XmlDocument();
        // Create the XML Declaration, and append it to XML document
        XmlDeclaration dec = doc.CreateXmlDeclaration("1.0", null, null);
        doc.AppendChild(dec);


        const string ns = "http://www.sitemaps.org/schemas/sitemap/0.9";
        XmlNode root = doc.CreateElement("urlset", ns);
        XmlAttribute attr = doc.CreateAttribute("xmlns:xsi");
        attr.Value = "http://www.w3.org/2001/XMLSchema-instance";
        root.Attributes.Append(attr);

        XmlAttribute attr2 = doc.CreateAttribute("xsi", "schemaLocation", "http://www.w3.org/2001/XMLSchema-instance");
        attr2.Value = "http://www.sitemaps.org/schemas/sitemap/0.9 http://www.sitemaps.org/schemas/sitemap/0.9/sitemap.xsd";
        root.Attributes.Append(attr2);

        doc.AppendChild(root);

        foreach (string file in urls.Keys)
        {
            XmlNode url = doc.CreateElement("url", ns);
            root.AppendChild(url);
            XmlNode loc = doc.CreateElement("loc", ns);
            // The key is the local path as returned by Directory.GetFiles, so loc holds a path
            // rooted at the base folder.
            loc.InnerText = file;
            url.AppendChild(loc);
            XmlElement lastmod = doc.CreateElement("lastmod", ns);
            // Only the date part is written, as year-month-day with invariant digits, whatever the
            // machine culture.
            lastmod.InnerText = urls[file].ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            url.AppendChild(lastmod);
            XmlElement changefreq = doc.CreateElement("changefreq", ns);
            changefreq.InnerText = "monthly";
            url.AppendChild(changefreq);
        }

        // InnerXml returns the whole document, declaration included, on a single line without
        // indentation.
        return doc.InnerXml;
    }

    public string GetFilelist()
    {
        // With no entries the result is empty. Otherwise each path is followed by a newline, in
        // dictionary enumeration order.
        string list = String.Empty;
        foreach (string file in urls.Keys)
        {
            list += file + "\n";
        }
        return list;
    }



    #region protected


    /// <summary>
    /// Recursive method that enumerates and indexes files
    /// </summary>
    /// <param name="rootFolder"></param>
    /// <param name="depth"></param>
    /// <param name="excludedFolders"></param>
    /// <param name="includedFileExtensions"></param>
    protected void GetFilesAndFolders(string rootFolder, int depth, string[] excludedFolders = null, string[] includedFileExtensions = null)
    {
        // Counts each folder actually entered, the base folder included. Excluded folders and
        // folders below the depth limit are not counted.
        visitedFolders++;
        string[] folders = Directory.GetDirectories(rootFolder);
        string[] files = Directory.GetFiles(rootFolder);

        foreach (string folder in folders)
        {
            // A folder is skipped when its full path ends with any excluded entry, ignoring case,
            // so an entry also matches a folder whose name merely ends in those letters.
            if (excludedFolders == null || excludedFolders.Count(f => folder.ToLower().EndsWith(f.ToLower())) == 0)
            {
                // Depth counts levels including the current one. With depth 2, the base folder is
                // read and each direct subfolder is called with depth 1, which reads its own files
                // and recurses no further. Depth 1 or less reads only the base folder's files.
                if (depth > 1)
                {
                    indexedFolders++;
                    GetFilesAndFolders(folder, depth - 1, excludedFolders, includedFileExtensions);
                }
            }
        }

        foreach (string file in files)
        {
            // A null list keeps every file. Otherwise a path is kept if it ends with any listed
            // entry, ignoring case.
            if (includedFileExtensions == null || includedFileExtensions.Count(f => file.ToLower().EndsWith(f.ToLower())) > 0)
            {
                AddUrl(file, GetLastModifiedDate(file));
                indexedUrls++;

            }
        }
    }



    /// <summary>
    /// Get the last modifified date of the folder
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    protected DateTime GetLastModifiedDate(string path)
    {
        // For a directory, the result is the newest write time among its direct files, or the
        // current time if it has none. For a file, it is that file's own write time.
        FileInfo fileInfo = new FileInfo(path);
        // if it is a folder
        if (fileInfo.Attributes.HasFlag(FileAttributes.Directory))
        {
            // create a date to start with (initialized to show date is empty)
            DateTime lastModifiedDate = new DateTime();
            // for each file in the folder specified, if the last modified date of the file is
            // greater (date time wise), than our last modified date, set our date to that date
            foreach (FileInfo file in new DirectoryInfo(path).GetFiles())
            {
                // if the file last write time, is greater than our last modified date...
                if (file.LastWriteTime > lastModifiedDate)
                {
                    lastModifiedDate = file.LastWriteTime;
                }
            }
            // new DateTime() equals DateTime.MinValue, which marks that no file was seen.
            if (lastModifiedDate != new DateTime())
            {
                // return out last modified date/time when the date has been set
                return lastModifiedDate;
            }
            else
            {
                // otherwise, return the current date/time
                return DateTime.Now;
            }

        }
        else
        {
            // if not a directory, return the last write time date
            return fileInfo.LastWriteTime;
        }
    }

    #endregion

    #region private

    Dictionary<string, DateTime> urls = new Dictionary<string, DateTime>();

    int indexedUrls = 0;

    int indexedFolders = 0;

    int visitedFolders = 0;

    int visitedUrls = 0;

    public static async Task SaveSitemapAsync(MySettings settings, String sitemap)
    {
        // Returns at the first await, before the write finishes, with a task that completes or
        // fails with it. The file named in the settings is created or overwritten.
        await Task.Run(() => File.WriteAllText(settings.SitemapFileName, sitemap));
    }

    #endregion

}
