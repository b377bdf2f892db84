using System;
using System.IO;

/// <summary>
/// Makes small site trees in fresh temp folders.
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
}
