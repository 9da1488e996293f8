/*
 * Holds an entity's values in a dictionary built once from key-value pairs. Values are read by
 * name through the indexer or a typed cast, and enumerated as the dictionary's pairs.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Shared.Storage.Timelines.ChangeLogs
{
    /// <summary>The values of an entity by column name; a column without a value reads as null.</summary>
    public class EntityValues : IEnumerable<KeyValuePair<string, object>>
    {
        private readonly Dictionary<string, object> _values;

        private EntityValues(Dictionary<string, object> values)
        {
            _values = values;
        }

        public object this[string name] => _values.TryGetValue(name, out var value) ? value : null;

        public static EntityValues FromKeyValuePairs(IEnumerable<KeyValuePair<string, object>> values)
        {
            // ToDictionary throws on a duplicate or null name, so each column may appear only
            // once.
            return new EntityValues(values.ToDictionary(v => v.Key, v => v.Value));
        }

        public T GetValue<T>(string name)
        {
            // A plain unboxing cast: an absent column read as a value type such as int throws, and
            // a boxed int read as long throws too.
            return (T)this[name];
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _values.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
