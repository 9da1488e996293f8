using System.Collections.Generic;

namespace Oblatix.CyveTor.Shared
{
    public static class DictionaryExtensions
    {
        /// <summary>Adds the pairs, a pair of a key already there taking its place.</summary>
        public static void AddRange<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, IEnumerable<KeyValuePair<TKey, TValue>> pairs)
        {
            foreach (var pair in pairs)
            {
                dictionary[pair.Key] = pair.Value;
            }
        }
    }
}
