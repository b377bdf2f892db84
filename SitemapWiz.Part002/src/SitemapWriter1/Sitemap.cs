/*
 * Builds sitemap XML in memory by walking a folder tree and turning matching files into url
 * entries, then writes the sitemap and a one-entry sitemap index to disk. ProcessBaseFolder sets
 * the walk state, writes the XML header and calls the recursive ProcessDirectory, which adds
 * entries through AddUrl and keeps the counters; it then closes the urlset and hands the text to
 * SaveSitemapAsync. After a run, the getters return the counters, the built XML and a plain text
 * list of indexed files.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Path = System.IO.Path;


namespace SitemapWriter1
{
    public class Sitemap
    {
        /// <summary>
        /// Appends one url element, each tag on a fresh line, with the url escaped for XML, the date
        /// reduced to its year-month-day part and fixed values changefreq monthly and priority 0.5.
        /// </summary>
        public void AddUrl(string url, DateTime date)
        {
            var dateString = date.ToString("yyyy-MM-dd");
            int count = PagesIndexed;
            sb.AppendFormat("{0} <url>", Environment.NewLine);
            sb.AppendFormat("{0}     <loc>{1}</loc>", Environment.NewLine, System.Security.SecurityElement.Escape(url));
            sb.AppendFormat("{0}     <lastmod>{1}</lastmod>", Environment.NewLine, dateString);
            sb.AppendFormat("{0}     <changefreq>monthly</changefreq>", Environment.NewLine);
            sb.AppendFormat("{0}     <priority>0.5</priority>", Environment.NewLine);
            sb.AppendFormat("{0} </url>", Environment.NewLine);

            if (PagesIndexed == count)
            {
                Trace.WriteLine($"Incorrect url {url} - shold add");
            }



        }

        /// <summary>
        /// Holds one line per indexed file: its relative address, an arrow and the local last-write
        /// time, ended by CRLF.
        /// </summary>
        private string FilesText = "";
        private StringBuilder sb = new StringBuilder();
        public int GetFoundURLs()
        {
            return PagesFound;
        }
        public int GetIndexedURLs()
        {
            return PagesIndexed;
        }
        public int GetFoundFolders()
        {
            return FoldersFound;
        }
        public int GetIndexedFolders()
        {
            return FoldersIndexed;
        }



        private string[] CustomFoldersToExclude;
        /// <summary>
        /// Holds the extensions a file must have to be indexed, dot included, matched exactly and
        /// case-sensitively.
        /// </summary>
        private string[] IncludedFileExtensions;
        /// <summary>
        /// The nesting level of the folder being walked: raised on entering a non-excluded subfolder
        /// and lowered on leaving it; once it equals depth, ProcessDirectory returns at once.
        /// </summary>
        private int NestingLevel;
        private int depth;
        private string BaseSiteAddress;
        private string BaseFolderLocation;
        /// <summary>
        /// PagesFound ends up counting only scanned files that were not indexed, because each
        /// indexed file moves from it to PagesIndexed.
        /// </summary>
        private int PagesFound = 0;
        private int FoldersFound = 0;
        private int PagesIndexed = 0;
        private int FoldersIndexed = 0;
        public void ProcessBaseFolder(string baseFolder, int depth, string[] excludedFolders = null, string[] includedFileExtensions = null)
        {


            var result = new StringBuilder();

            // The walk state must be set before ProcessDirectory reads it; BaseFolderLocation is
            // cut from each file's folder to form its address.
            BaseFolderLocation = baseFolder;
            NestingLevel = 0;
            this.depth = depth;
            CustomFoldersToExclude = excludedFolders;

            IncludedFileExtensions = includedFileExtensions;


            sb.Append(
                "<?xml version=\"1.0\" encoding=\"UTF-8\"?>"
                + "<!-- Sitemap Generator results for "
                + baseFolder
                + " on "
                + DateTime.Now.ToString()
                + "-->  "
                + "<!-- "
                + "https://sitemap.generator.example."
                + " -->"
            );


            sb.Append("<urlset xmlns=\"http://www.sitemaps.org/schemas/sitemap/0.9\">");

            ProcessDirectory(baseFolder);

            // Adds one more entry after the walk: BaseSiteAddress followed by a ?h= query with a
            // new GUID, so it differs on every run. The address is SiteURL of the saved settings.
            MySettings settings = MySettings.Load();
            BaseSiteAddress = settings.SiteURL;
            AddUrl(BaseSiteAddress + "?h=" + Guid.NewGuid().ToString(), DateTime.Now);
            sb.Append("</urlset>");



            string sitemap = sb.ToString();

            // The output location comes from the saved settings file, not from baseFolder. A failed
            // write is thrown to the caller.
            SaveSitemapAsync(settings, sitemap).GetAwaiter().GetResult();
        }

        public string GetSitemap()

        {

            return sb.ToString();


        }

        public string GetFilelist()

        {

            return FilesText;


        }

        /// <summary>
        /// Writes the sitemap to RootFolder under SitemapFileName, then an index file pointing at
        /// it; the index address is SiteURL joined directly to the file name, so SiteURL needs its
        /// trailing slash.
        /// </summary>
        public async static System.Threading.Tasks.Task SaveSitemapAsync(MySettings settings, string sitemap)
        {
            await File.WriteAllTextAsync(Path.Combine(settings.RootFolder, settings.SitemapFileName), sitemap);

            // Additionally write the sitemap index file
            string sitemapIndex = $"<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" +
                                  $"<sitemapindex xmlns=\"http://www.sitemaps.org/schemas/sitemap/0.9\">\n" +
                                  $"  <sitemap>\n" +
                                  $"    <loc>{settings.SiteURL}{settings.SitemapFileName}</loc>\n" +
                                  $"    <lastmod>{DateTime.UtcNow:yyyy-MM-dd}</lastmod>\n" +
                                  $" </sitemap>\n" +
                                  $"</sitemapindex>";



            await File.WriteAllTextAsync(Path.Combine(settings.RootFolder, "sitemap_index.xml"), sitemapIndex);



        }
        private void ProcessDirectory(string startLocation)
        {

            // The depth cut-off is compared with this call's nesting level, kept in NestingLevel.
            if (NestingLevel == this.depth)
            {
                return;
            }
            // All subfolders are walked before this folder's own files, so deeper entries come
            // earlier in the XML.
            foreach (var directory in Directory.GetDirectories(startLocation))
            {
                try
                {
                    var exclude = false;
                    FoldersFound++;
                    var folderName = Path.GetFileName(directory);
                    var dir = new DirectoryInfo(directory);
                    var seoFriendlyFolderName = MakeUrlRewriteFriendly(folderName);
                    var folderLastWrite = dir.LastWriteTime;

                    // A subfolder is skipped when its full path equals an excluded entry's full
                    // path; a null list excludes nothing.
                    foreach (var excluded in CustomFoldersToExclude ?? new string[0])
                    {
                        string directoryPath = Path.GetFullPath(directory);
                        string excludedPath = Path.GetFullPath(excluded);

                        if (directoryPath == excludedPath)
                        {
                            exclude = true;
                            break;
                        }
                    }

                    if (!exclude)
                    {
                        NestingLevel++;
                        try
                        {
                            ProcessDirectory(directory);
                        }
                        finally
                        {
                            NestingLevel--;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure in one subfolder is traced, and the loop goes on with the next.
                    Trace.WriteLine(ex.Message);
                }
            }
            //scan the actual files for that folder
            foreach (string file in Directory.GetFiles(startLocation))
            {

                // Only web.config is dropped by name here; the extension test below decides
                // indexing.
                bool skip =
                  (Path.GetFileName(file) == "web.config");
                if (!skip)
                {
                    PagesFound++;
                    var fileNameUrl = MakeUrlFriendly(Path.GetFileNameWithoutExtension(file));
                    var fullPath = Path.GetDirectoryName(file);
                    Trace.WriteLine("Fullpath-" + fullPath);

                    // Example: base C:\site and file C:\site\docs\a.html give subFolderUrl /docs
                    // and address /docs/a.html; a file in the base folder itself gives /a.html.
                    var subFolderUrl = fullPath.Replace(BaseFolderLocation, "").Replace("\\", "/");

                    string nameRaw = Path.GetFileName(file);


                    fileNameUrl = subFolderUrl + "/" + nameRaw;


                    Trace.WriteLine(fileNameUrl);

                    string fileName = file.Split('\\')[file.Split('\\').Length - 1];

                    string fullName = file;
                    Trace.WriteLine(fullName);
                    Trace.WriteLine(fileName);

                    DateTime dateTime = File.GetLastWriteTime(file);
                    string dte = "";

                    Trace.WriteLine(dateTime);
                    dte = dateTime.ToString();

                    try
                    {
                        // A null extension list indexes every file.
                        if (IncludedFileExtensions == null || IncludedFileExtensions.Contains(Path.GetExtension(file)))
                        {
                            PagesFound--;
                            // Hash signs are escaped as %23 so they are not read as a fragment,
                            // and the UTC last-write time becomes lastmod.
                            AddUrl(fileNameUrl.Replace("#", "%23"), File.GetLastWriteTimeUtc(file));
                            PagesIndexed++;

                            FilesText += fileNameUrl + "->" + dte + "\r\n";
                        }
                    }

                    catch (Exception ex)
                    {
                        Trace.WriteLine(ex.Message);
                    }


                }

            }
        }
        /// <summary>
        /// Underscores become encoded spaces, and hyphens get encoded spaces around them; for
        /// example a_b-c becomes a%20b%20-%20c.
        /// </summary>
        private string MakeUrlFriendly(string urlToBeFriendly)
        {
            urlToBeFriendly = urlToBeFriendly.Replace("_", "%20");
            urlToBeFriendly = urlToBeFriendly.Replace(" - ", "%20-%20");
            urlToBeFriendly = urlToBeFriendly.Replace("-", "%20-%20");
            urlToBeFriendly = urlToBeFriendly.Replace("  ", "%20%20");
            return urlToBeFriendly;
        }

        /// <summary>
        /// Underscores, spaced dashes and spaces collapse to hyphens; for example my_folder - old
        /// becomes my-folder-old.
        /// </summary>
        private string MakeUrlRewriteFriendly(string urlToBeFriendly)
        {
            urlToBeFriendly = urlToBeFriendly.Replace("_", "-");
            urlToBeFriendly = urlToBeFriendly.Replace(" - ", "-");
            urlToBeFriendly = urlToBeFriendly.Replace("--", "-");
            urlToBeFriendly = urlToBeFriendly.Replace("-\\", "-");
            urlToBeFriendly = urlToBeFriendly.Replace(" ", "-");
            return urlToBeFriendly;
        }//MakeUrlRewriteFriendly


    }
}
