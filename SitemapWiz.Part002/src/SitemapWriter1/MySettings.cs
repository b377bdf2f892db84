/*
 * Holds the generator's settings as public fields, which the inherited JSON load and save write
 * and read, and prints a short tab-indented summary.
 */
using System.Collections.Generic;
using System.Text;

namespace SitemapWriter1
{
    public class MySettings : AppSettings<MySettings>
    {
        public const string DEFAULT_FILENAME = "SitemapWizSettings.json";

        public string SiteURL;


        public string RootFolder;
        public string SitemapFileName;
        public int depth;

        public List<string> IncludeExtensions;
        public List<string> ExcludeFolders;
        public List<string> ExcludeFiles;

        /// <summary>
        /// The summary has one tab-indented line for each of four settings; the lists are left out
        /// and depth is labelled intlevels.
        /// </summary>
        public override string ToString()
        {
            var stringBuilder = new StringBuilder();

            stringBuilder.AppendLine($"	SiteURL {SiteURL}");
            stringBuilder.AppendLine($"	RootFolder {RootFolder}");
            stringBuilder.AppendLine($"	SitemapFileName {SitemapFileName}");
            stringBuilder.AppendLine($"	intlevels {depth}");

            return stringBuilder.ToString();
        }
    }
}
