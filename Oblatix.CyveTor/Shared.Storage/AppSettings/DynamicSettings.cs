/*
 * Settings values are only read through a read-only view, and changes are made by copying.
 */
using System.Collections.Generic;

namespace Shared.Storage.AppSettings
{
    /// <summary>Settings kept in the database by name; setting one gives new settings.</summary>
    public class DynamicSettings
    {
        public DynamicSettings()
            : this(new Dictionary<string, object>())
        {
        }

        private DynamicSettings(Dictionary<string, object> values)
        {
            Values = values;
        }

        public IReadOnlyDictionary<string, object> Values { get; }

        public DynamicSettings Set(string name, object value)
        {
            // The cast holds because Values is always a Dictionary; for example, Set("a", 1) on
            // empty settings returns settings holding a and leaves the original empty.
            return new DynamicSettings(new Dictionary<string, object>((IDictionary<string, object>)Values) { [name] = value });
        }
    }
}
