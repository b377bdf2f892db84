/*
 * Persists a settings object as JSON text in a file, by default in the current working directory,
 * and loads it back.
 */
using Newtonsoft.Json;

namespace SitemapWriter1
{
    public class AppSettings<T> where T : new()
    {
        public void Save(string fileName = MySettings.DEFAULT_FILENAME)
        {
            System.IO.File.WriteAllText(fileName, JsonConvert.SerializeObject(this));
        }
        public static void Save(T pSettings, string fileName = MySettings.DEFAULT_FILENAME)
        {
            System.IO.File.WriteAllText(fileName, JsonConvert.SerializeObject(pSettings));
        }

        /// <summary>
        /// A missing file yields a freshly constructed T with default field values instead of an
        /// error.
        /// </summary>
        public static T Load(string fileName = MySettings.DEFAULT_FILENAME)
        {
            T t = new T();
            if (System.IO.File.Exists(fileName))
                t = JsonConvert.DeserializeObject<T>(System.IO.File.ReadAllText(fileName));
            return t;
        }
    }
}
