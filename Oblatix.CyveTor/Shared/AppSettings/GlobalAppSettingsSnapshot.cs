/*
 * Reads typed values out of an unchanging map of JSON tokens, and carries the data and temp
 * directories.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Oblatix.CyveTor.Shared.AppSettings
{
    internal class GlobalAppSettingsSnapshot : IGlobalAppSettingsSnapshot
    {
        private readonly IReadOnlyDictionary<string, JToken> _values;

        public GlobalAppSettingsSnapshot(string dataDirectory, string tempDirectory, IReadOnlyDictionary<string, JToken> values)
        {
            DataDirectory = dataDirectory;
            TempDirectory = tempDirectory;
            _values = values;
        }

        public string DataDirectory { get; }

        public string TempDirectory { get; }

        public T GetOrDefault<T>(string key, T defaultValue = default)
        {
            // A missing key and a JSON null both give the default value.
            if (!_values.TryGetValue(key, out var token) || token.Type == JTokenType.Null)
            {
                return defaultValue;
            }

            // When T is object, a plain JSON value comes back as its raw CLR value, such as a
            // string or a long, instead of a JValue.
            if (typeof(T) == typeof(object) && token is JValue value)
            {
                return (T)value.Value;
            }

            return token.ToObject<T>();
        }

        public T Get<T>(string key)
        {
            // Only an absent key throws; a key present as JSON null returns default, such as null
            // or 0.
            if (!_values.ContainsKey(key))
            {
                throw new KeyNotFoundException($"The setting '{key}' has no value.");
            }

            return GetOrDefault<T>(key);
        }
    }
}
