/*
 * A configured timeline of some type, holding its ids, source, update interval, display order and
 * free-form properties. Its type and both type names are fixed at construction, and its display
 * name falls back to a function of the timeline. Subclasses read typed settings through
 * GetPropertyValueOrDefault, which converts values read back as JSON only when they are first
 * asked for.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Oblatix.CyveTor.Plugins.Timelines
{
    public class Timeline
    {
        public const string CurrentSchemaVersion = "1";

        private readonly Func<Timeline, string> _getDefaultDisplayName;
        private string _displayName;

        public Timeline(TimelineType timelineType, string typeName, string genericTypeName, Func<Timeline, string> getDefaultDisplayName)
        {
            TimelineType = timelineType;
            TypeName = typeName;
            GenericTypeName = genericTypeName;
            _getDefaultDisplayName = getDefaultDisplayName;
        }

        public TimelineType TimelineType { get; }

        public string TypeName { get; }

        public string GenericTypeName { get; }

        public int TimelineId { get; set; }

        public string TimelineKey { get; set; }

        public string SourceTypeName { get; set; }

        public string SourceAddress { get; set; }

        public TimeSpan UpdateInterval { get; set; }

        public int DisplayOrder { get; set; }

        public string DisplayName
        {
            get => _displayName ?? _getDefaultDisplayName?.Invoke(this);
            set => _displayName = value;
        }

        /// <summary>The timeline's own settings, by name; a value read back from storage may be JSON.</summary>
        public Dictionary<string, object> Properties { get; } = new Dictionary<string, object>();

        protected T GetPropertyValueOrDefault<T>(string key)
        {
            // A missing key and a stored null both give default(T), for example 0 for int.
            if (!Properties.TryGetValue(key, out var value) || value == null)
            {
                return default;
            }

            if (value is T typedValue)
            {
                return typedValue;
            }

            // Any other value goes through Json.NET, which throws when it cannot convert; for
            // example, a stored long 5 read as int is wrapped by FromObject and comes out as 5.
            var converted = (value as JToken ?? JToken.FromObject(value)).ToObject<T>();
            // The converted value is stored back, so the next read of that key returns it through
            // the type check, with no conversion.
            Properties[key] = converted;
            return converted;
        }
    }
}
