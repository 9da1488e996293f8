/*
 * Wraps a given dictionary in the framework's read-only view and adds a shared empty instance.
 */
using System.Collections.Generic;

namespace Oblatix.CyveTor.Shared.Helpers
{
    /// <summary>A dictionary that cannot be changed once made.</summary>
    public class ReadOnlyDictionary<TKey, TValue> : System.Collections.ObjectModel.ReadOnlyDictionary<TKey, TValue>
    {
        public ReadOnlyDictionary(IDictionary<TKey, TValue> dictionary) : base(dictionary)
        {
        }

        /// <summary>
        /// Being a static of a generic class, one empty instance exists per pair of type arguments;
        /// the new modifier hides any inherited Empty.
        /// </summary>
        public new static ReadOnlyDictionary<TKey, TValue> Empty { get; } = new ReadOnlyDictionary<TKey, TValue>(new Dictionary<TKey, TValue>());
    }
}
