using System;
using System.IO;
using System.Threading;

/// <summary>
/// Makes small site trees in fresh temp folders and waits for files that async void methods write.
/// </summary>
static class TestTree
{
    public static readonly string[] Site = { "index.html", "robots.txt", "style.css", "docs/a.htm", "docs/deep/b.PDF", "images/x.html" };

    public static string Make(params string[] files)
    {
        string root = Path.Combine(Path.GetTempPath(), "sitemapwiz-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(root);
        foreach (string file in files)
        {
            string path = Path.Combine(root, file);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, file);
        }
        return root;
    }

    /// <summary>
    /// Makes an empty temp folder and makes it the working folder.
    /// </summary>
    public static string EnterNewFolder()
    {
        string folder = Make();
        Directory.SetCurrentDirectory(folder);
        return folder;
    }

    public static string WaitFor(string path, string expected = null)
    {
        for (int i = 0; i < 100; i++)
        {
            try
            {
                if (File.Exists(path) && (expected == null ? new FileInfo(path).Length > 0 : File.ReadAllText(path) == expected))
                    break;
            }
            catch (IOException) { }
            Thread.Sleep(50);
        }
        return File.ReadAllText(path);
    }
}
