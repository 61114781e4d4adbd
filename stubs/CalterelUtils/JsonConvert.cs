// Stand-in for the utils library's JSON helper: hands on to System.Text.Json and throws on malformed input.
using System.Text.Json;

namespace CalterelUtils
{
    /// <summary>
    /// Turns objects into JSON text and back.
    /// </summary>
    public static class JsonConvert
    {
        public enum Formatting { None, Indented }

        /// <summary>
        /// Reading options; only the default set exists.
        /// </summary>
        public sealed class Settings
        {
            public static readonly Settings None = new Settings();
        }

        public static string SerializeObject(object value, Formatting formatting)
        {
            return JsonSerializer.Serialize(value, value?.GetType() ?? typeof(object), new JsonSerializerOptions { WriteIndented = formatting == Formatting.Indented });
        }

        public static T DeserializeObject<T>(string value, Settings settings)
        {
            return JsonSerializer.Deserialize<T>(value);
        }
    }
}
