/*
 * Persists application settings as JSON. The generic base writes an instance to a file and reads
 * it back, and falls back to a fresh default instance when the file is absent. MySettings passes
 * itself as the type parameter, so the inherited instance Save can cast itself. Its ToString
 * yields the same JSON that Save writes.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;


/// <summary>
/// Base class for load/save settings (JSON)
/// </summary>
/// <typeparam name="T"></typeparam>
public class AppSettings<T> where T : new()
{
    /// <summary>
    /// Serializer options; the settings are held in public fields
    /// </summary>
    protected static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions { IncludeFields = true };


    /// <summary>
    /// Save the Settings to JSON
    /// </summary>
    /// <param name="fileName"></param>
    public void Save(string fileName = MySettings.DEFAULT_FILENAME)
    {
        // Going through object lets the compiler accept the cast. It succeeds because MySettings
        // passes itself as T, and it would throw InvalidCastException for a subclass declared with
        // a different T.
        AppSettings<T>.Save((T)(object)this, fileName);
    }


    /// <summary>
    /// Overload of the Save method to specify the setting type we want to save
    /// </summary>
    /// <param name="pSettings"></param>
    /// <param name="fileName"></param>
    public static void Save(T pSettings, string fileName = MySettings.DEFAULT_FILENAME)
    {
        File.WriteAllText(fileName, JsonSerializer.Serialize<T>(pSettings, jsonOptions));
    }


    /// <summary>
    /// Load the Settings from the JSON file.
    /// </summary>
    /// <param name="fileName"></param>
    /// <returns></returns>
    public static T Load(string fileName = MySettings.DEFAULT_FILENAME)
    {
        // Because this starts from a default instance, a missing file gives null strings and lists
        // and a depth of 0 rather than an error.
        T t = new T();

        if (File.Exists(fileName))
            t = JsonSerializer.Deserialize<T>(File.ReadAllText(fileName), jsonOptions);

        return t;
    }
}


/// <summary>
/// Hold SitemapWiz settings
/// </summary>
public class MySettings : AppSettings<MySettings>
{
    //Settings filename
    public const string DEFAULT_FILENAME = "SitemapWizSettings.json";

    //List your application settings here
    public string SiteURL;

    public string RootFolder;

    public string SitemapFileName;

    public int depth;

    public List<string> IncludeExtensions;

    public List<string> ExcludeFolders;

    public List<string> ExcludeFiles;


    public override string ToString()
    {
        return JsonSerializer.Serialize<MySettings>(this, jsonOptions);
    }

}
