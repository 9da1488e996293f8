/*
 * Converts values to and from JSON text, and to and from UTF-8 bytes of that text, all with
 * Newtonsoft.Json default settings.
 */
using System.Text;
using Newtonsoft.Json;

namespace Shared.Storage
{
    /// <summary>The storage's text form of values: JSON, and JSON in UTF-8 bytes.</summary>
    public static class Serializer
    {
        public static string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static byte[] SerializeUtf8(object value)
        {
            return Encoding.UTF8.GetBytes(Serialize(value));
        }

        public static T DeserializeUtf8<T>(byte[] bytes)
        {
            // Null bytes give default(T) without any decoding, for example null for an array type.
            return bytes == null ? default : Deserialize<T>(Encoding.UTF8.GetString(bytes));
        }
    }
}
