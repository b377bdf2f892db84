/*
 * Crawls a folder tree named in the settings and builds a sitemaps.org XML document and a plain
 * list of URLs for the files it keeps. The constructor does all the crawling: ProcessBaseFolder
 * walks folders recursively, ProcessFile filters each file by extension and excluded name, and
 * AddUrl appends a url entry to the shared builder. GetSitemap comes last. Its first call prepends
 * the XML header, comments and a root entry, appends the closing tag and freezes the result, so
 * later calls return the same text and AddUrl does nothing. Four counters compare files and
 * folders found with those indexed, for the header comments and the console.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

public class Sitemap
{
	private readonly MySettings settings;

	private readonly string urlStart = "  <url>\n";
	private readonly string urlEnd = "  </url>\n";

	private readonly string locStart = "    <loc>";
	private readonly string locEnd = "</loc>\n";

	private readonly string lastmodStart = "    <lastmod>";
	private readonly string lastmodEnd = "</lastmod>\n";

	private readonly string changefreqStart = "    <changefreq>";
	private readonly string changefreqEnd = "</changefreq>\n";

	private readonly string priorityStart = "    <priority>";
	private readonly string priorityEnd = "</priority>\n";
	private readonly string fileEnd = "</urlset>\n";

	/// <summary>
	/// Holds only url entries until GetSitemap inserts the header at position 0.
	/// </summary>
	private readonly StringBuilder sitemap = new StringBuilder("", 100000);
	private readonly StringBuilder fileList = new StringBuilder("", 100000);

	int foundURLs=0;
	int indexedURLs=0;
	int foundFolders=0;
	int indexedFolders=0;
	/// <summary>
	/// Set by GetSitemap; once true, AddUrl ignores calls and GetSitemap returns the stored text
	/// unchanged.
	/// </summary>
	bool isComplete = false;

	public Sitemap(MySettings settings)
	{
		this.settings = settings;
		// ToArray copies the lists, so the in-place lowercasing in ProcessBaseFolder leaves the
		// settings lists unchanged.
		ProcessBaseFolder(settings.RootFolder, settings.depth, settings.ExcludeFolders.ToArray(), settings.IncludeExtensions.ToArray());
	}

	public void AddUrl(string url, DateTime date)
	{
		if (!isComplete)
		{
			// Each later test overrides the earlier ones, so the youngest band that matches wins.
			// A file written 10 days ago passes the 365- and 30-day tests but not the 7-day one,
			// giving 0.6 and weekly. A file older than a year keeps 0.3 and yearly. A future date
			// gives a negative age and ends in hourly.
			float priority = 0.3F;
			string changefreq = "yearly";
			if ((DateTime.Now - date).TotalDays < 365) {
				priority = 0.5F;
				changefreq = "monthly";
			};
			if ((DateTime.Now - date).TotalDays < 30) {
				priority = 0.6F;
				changefreq = "weekly";
			};
			if ((DateTime.Now - date).TotalDays < 7) {
				priority = 0.7F;
				changefreq = "daily";
			};
			if ((DateTime.Now - date).TotalHours < 24)
			{
				priority = 0.9F;
				changefreq = "hourly";
			};
			
			StringBuilder url_XML = new StringBuilder(urlStart, 1000);

			// Invariant culture keeps the decimal point a dot ("0.5", never "0,5"). lastmod is the
			// local date of the last write. The url is escaped for XML, so "&" becomes "&amp;".
			url_XML.Append(locStart + System.Security.SecurityElement.Escape(url) + locEnd + lastmodStart + date.ToString("yyyy-MM-dd") + lastmodEnd +
				priorityStart + priority.ToString(CultureInfo.InvariantCulture) + priorityEnd + changefreqStart + changefreq + changefreqEnd + urlEnd);
			sitemap.Append(url_XML);
		}
	}

	public int GetFoundURLs()
	{ 
		return foundURLs;
	}
	public int GetIndexedURLs()
	{
		return indexedURLs;
	}
	public int GetFoundFolders()
	{
		return foundFolders;
	}
	public int GetIndexedFolders()
	{
		return indexedFolders;
	}

	/// <summary>
	/// depth is the number of levels still allowed below baseFolder. At depth 0 its files are
	/// listed but no subfolder is entered. The arrays are lowercased in place, and folder names are
	/// lowercased to match.
	/// </summary>
	public void ProcessBaseFolder(string baseFolder, int depth, string[] excludedFolders = null, string[] includedFileExtensions = null)
	{
		if (excludedFolders == null)
			excludedFolders = Array.Empty<string>();

		for (int i = 0; i < excludedFolders.Length; i++)
		{
			excludedFolders[i] = excludedFolders[i].ToLower();
		}

		if (includedFileExtensions == null)
			includedFileExtensions= Array.Empty<string>();

		for (int i = 0; i < includedFileExtensions.Length; i++)
		{
			includedFileExtensions[i] = includedFileExtensions[i].ToLower();
		}

		string[] files = Directory.GetFiles(baseFolder);
		// Every file in a visited folder counts as found, whether or not it later passes the
		// filters.
		foundURLs += files.Length;
		foreach (string file in files)
		{
			ProcessFile(file);
		}

		string[] folders = Directory.GetDirectories(baseFolder); 
		foreach (string folder in folders)
		{
			// Counted even when depth has run out or the name is excluded, so foundFolders minus
			// indexedFolders is the number of folders not entered.
			foundFolders++;
			if (depth > 0)
			{
				if (Array.IndexOf(excludedFolders, Path.GetFileName(folder).ToLower()) < 0)
				{
					indexedFolders++;
					// The lowercased exclusion array is passed down, so the same folder names are
					// skipped at every level.
					ProcessBaseFolder(folder, depth - 1, excludedFolders);
				}
			}
		}
	}

	private void ProcessFile(string file)
	{
		DateTime date = File.GetLastWriteTime(file);

		// Path.GetExtension keeps the dot: "Report.PDF" gives ".pdf".
		string ext = Path.GetExtension(file).ToLower();
		bool isIncluded = false;
		foreach (string extension in settings.IncludeExtensions)
		{
			if (ext.CompareTo(extension) == 0)
				isIncluded = true;
			if (isIncluded)
				break;
		}
		if (isIncluded)
		{
			string filename = Path.GetFileName(file);
			// The match is exact and case-sensitive: "Robots.txt" would not match "robots.txt".
			foreach (string excludedfile in settings.ExcludeFiles)
			{
				if (filename.CompareTo(excludedfile) == 0)
					isIncluded = false;
			    if (!isIncluded)
				    break;
			}
		}

		if (isIncluded)
		{
			// For example, a file at docs\a b.pdf under RootFolder becomes SiteURL followed by
			// docs/a%20b.pdf.
			string url = settings.SiteURL + Path.GetRelativePath(settings.RootFolder, Path.GetFullPath(file));
			url = url.Replace('\\', '/');
			url = url.Replace(" ", "%20");

			// The file list gets the URL before XML escaping, which AddUrl applies only to the
			// sitemap copy.
			fileList.Append(url + "\n");
			AddUrl(url, date);
			indexedURLs++;
		}
	}

	public string GetSitemap ()
	{
		if (!isComplete)
		{
			string date_today = DateTime.Now.ToString("yyyy-MM-dd");
			// Counts the site root entry added below as both found and indexed, so counts read
			// after the first call are one higher than before it.
			foundURLs++;
			indexedURLs++;
			sitemap.Insert(0, "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>\n<!-- Sitemap for " + settings.SiteURL + " generated at " + date_today + " -->\n" + 
			    "<!-- "+ indexedURLs.ToString() +" URLs in "+ indexedFolders.ToString()+" folders match the indexing criteria -->\n"+
				"<!-- "+ (foundURLs - indexedURLs).ToString()+ " additional URLs do not match the indexing criteria -->\n" +
				"<!-- " + (foundFolders - indexedFolders).ToString() + " folders do not match the indexing criteria and were not crawled -->\n" +
				"<!-- Generated with SitemapWiz v 1.00 (c) by Sample Author, 2022 -->\n" +
				 "<urlset xmlns = \"http://www.sitemaps.org/schemas/sitemap/0.9\" >\n"
				+ urlStart + locStart + settings.SiteURL + locEnd + lastmodStart + date_today + lastmodEnd +
				priorityStart + "1.0" + priorityEnd + changefreqStart + "weekly" + changefreqEnd + urlEnd);
			sitemap.Append(fileEnd);
			isComplete = true;
		}

		// Later calls skip the block above and return the same string.
		return sitemap.ToString();
	}

	public string GetFilelist()
	{
		return fileList.ToString();
	}

	/// <summary>
	/// Returns to the caller before the write finishes, with a task that completes or fails with it.
	/// </summary>
	public static async Task SaveSitemapAsync(MySettings settings, string sitemap)
	{
		// Replaces any existing file at settings.SitemapFileName.
		await File.WriteAllTextAsync(settings.SitemapFileName, sitemap);
	}
}
