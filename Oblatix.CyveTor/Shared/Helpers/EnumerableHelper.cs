/*
 * Two extension helpers over sequences: one runs an action on each item, the other splits a
 * sequence into fixed-size arrays lazily, as the caller enumerates them.
 */
using System;
using System.Collections.Generic;

namespace Oblatix.CyveTor.Shared.Helpers
{
    public static class EnumerableHelper
    {
        public static void Each<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
            {
                action(item);
            }
        }

        /// <summary>The items in arrays of the given size (the last may be smaller).</summary>
        public static IEnumerable<T[]> Batch<T>(IEnumerable<T> items, int size)
        {
            var batch = new List<T>(size);
            foreach (var item in items)
            {
                batch.Add(item);
                // With size 3 and seven items, arrays of 3 and 3 come out here and the last 1
                // after the loop; with a size of 0 this never matches, so everything comes out as
                // one array at the end.
                if (batch.Count == size)
                {
                    yield return batch.ToArray();
                    // ToArray copies the buffer, so clearing it for reuse leaves the yielded array
                    // intact.
                    batch.Clear();
                }
            }

            // Keeps an empty input from yielding one empty array.
            if (batch.Count > 0)
            {
                yield return batch.ToArray();
            }
        }
    }
}
