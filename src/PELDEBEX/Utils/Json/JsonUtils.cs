using System.IO;
using Newtonsoft.Json;

namespace PELDEBEX.Utils.Json
{
    /// <summary>
    /// Whole-file JSON read and write (Newtonsoft).
    /// </summary>
    public static class JsonUtils
    {
        /// <summary>
        /// Overwrites the file.
        /// </summary>
        public static void ToJsonFile<T>(this T obj, string fileName)
        {
            File.WriteAllText(fileName, JsonConvert.SerializeObject(obj, Formatting.Indented));
        }

        /// <summary>
        /// JSON null gives null.
        /// </summary>
        public static T FromJsonFile<T>(this string fileName)
        {
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(fileName));
        }
    }
}
