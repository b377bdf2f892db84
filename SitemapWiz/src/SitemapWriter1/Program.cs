/*
 * Runs the console front end. It loads settings from the default file, crawls once by constructing
 * a Sitemap, then loops over a single-key menu until q ends the process. The Sitemap is built only
 * at startup, so reloading settings with r or c changes the file that w writes to, but not the
 * sitemap or file list. Showing or writing the sitemap calls GetSitemap, which finalizes it and
 * adds the root URL to the counts.
 */
using SitemapWriter1;
using System;
using System.Collections.Generic;
using System.IO;
using static System.Net.Mime.MediaTypeNames;

namespace SitemapWriter1
{


	class Program
	{
		static void Main(string[] args)
		{
			// Falls back to built-in defaults when the file does not exist.
			MySettings settings = AppSettings<MySettings>.Load(MySettings.DEFAULT_FILENAME);

			Console.WriteLine("SitemapWiz v 1.0 (c) 2022 by Sample Author, http://www.sample-site.example.");
			Console.WriteLine("Configuration loaded.");
			Console.Write("Generating file list and sitemap ... ");

			Sitemap sitemap = new Sitemap(settings);

			Console.WriteLine("Done.");
			while (true)
			{
				Console.Write("\ns - show Sitemap\n" +
					"f - show File list\n" +
					"d - save Default configuration\n" +
					"r - Reload configuration\n" +
					"c - show Current configuration\n" +
					"w - Write sitemap XML file\n" +
					"q - Quit\n" +
					"> ");

				// ReadKey echoes the pressed key. Each letter is accepted in upper or lower case,
				// and any other key reaches the default branch.
				ConsoleKeyInfo keyInfo = Console.ReadKey();
				switch (keyInfo.KeyChar)
				{
					case 's':
					case 'S':
						{
							Console.WriteLine("\n\n-- start Sitemap --\n");
							Console.Write( sitemap.GetSitemap());
							// After GetSitemap these counts include the root URL, so pressing f
							// before any s shows both URL counts one lower.
							Console.WriteLine("\n-- Found "+ sitemap.GetFoundURLs().ToString() +" URLs and "+ sitemap.GetFoundFolders().ToString() +
								" folders, indexed "+ sitemap.GetIndexedURLs().ToString() +" files in "+ sitemap.GetIndexedFolders().ToString()+" folders. --");
							Console.WriteLine("-- end Sitemap --\n\n");
							break;
						}
					case 'f':
					case 'F':
						{
							Console.WriteLine("\n\n-- start File List --\n");
							Console.Write(sitemap.GetFilelist());
							Console.WriteLine("\n-- Found " + sitemap.GetFoundURLs().ToString() + " URLs and "+ sitemap.GetFoundFolders().ToString() +" folders, indexed "+ 
								sitemap.GetIndexedURLs().ToString()+ " files in " + sitemap.GetIndexedFolders().ToString() + " folders. --");
							Console.WriteLine("-- end File List --\n\n");
							break;
						}
					case 'd':
					case 'D':
						{
							// Overwrites the configuration file with a fresh default instance and
							// leaves the in-memory settings and sitemap as they are.
							MySettings mysettings = new MySettings();
							mysettings.Save(MySettings.DEFAULT_FILENAME);
							Console.WriteLine("\n-- saved default configuration (current configuration is unchanged) --\n\n");

							break;
						}
					case 'r':
					case 'R':
						{
							settings = AppSettings<MySettings>.Load(MySettings.DEFAULT_FILENAME);
							Console.WriteLine("\n-- reloaded configuration from configuration file --\n\n");
							break;
						}
					case 'c':
					case 'C':
						{
							// Rereads the file before printing, so this shows what is on disk, or
							// the defaults if the file is missing, not necessarily the settings
							// the crawl used.
							settings = AppSettings<MySettings>.Load(MySettings.DEFAULT_FILENAME);
							Console.WriteLine("\n-- current configuration start --\n\n");
							Console.WriteLine(settings.ToString());
							Console.WriteLine("\n-- current configuration end --\n\n");
							break;
						}
					case 'w':
					case 'W':
						{
							Console.Write("\n\n-- writing sitemap ... ");
							// Waits for the write, so "Done" prints only once the file is written.
							try
							{
								// Takes the target file name from the current settings, which
								// after r or c may differ from those of the startup crawl.
								Sitemap.SaveSitemapAsync(settings, sitemap.GetSitemap()).GetAwaiter().GetResult();
								Console.WriteLine("Done --\n\n");
							}
							catch (Exception ex) { Console.WriteLine("failed: " + ex.Message + " --\n\n"); }
							
							break;
						}
					case 'q':
					case 'Q':
						{ Environment.Exit(0); break; }
					default: { Console.WriteLine("\n  Huh???"); break; }
				}
			}

		}


	}
}
