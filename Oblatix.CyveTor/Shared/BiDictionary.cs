/*
 * Keeps two dictionaries in step, one for each side of a pair, so either value finds the other.
 */
using System.Collections;
using System.Collections.Generic;

namespace Oblatix.CyveTor.Shared
{
    /// <summary>Pairs of values, each found by the other.</summary>
    public class BiDictionary<TFirst, TSecond> : IEnumerable<KeyValuePair<TFirst, TSecond>>
    {
        private readonly Dictionary<TFirst, TSecond> _byFirst = new Dictionary<TFirst, TSecond>();
        private readonly Dictionary<TSecond, TFirst> _bySecond = new Dictionary<TSecond, TFirst>();

        public TSecond this[TFirst first] => _byFirst[first];

        public TFirst this[TSecond second] => _bySecond[second];

        /// <summary>
        /// A duplicate first or second value throws ArgumentException.
        /// </summary>
        public void Add(TFirst first, TSecond second)
        {
            _byFirst.Add(first, second);
            _bySecond.Add(second, first);
        }

        /// <summary>
        /// Enumerates the pairs through the first-to-second dictionary.
        /// </summary>
        public IEnumerator<KeyValuePair<TFirst, TSecond>> GetEnumerator() => _byFirst.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
