/*
 * Lazily dequeue up to count items from a queue, stopping early when it empties; nothing is
 * removed until the result is enumerated.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace CyveTor.Client.Win.Migrator.Infrastructure
{
    public static class QueueExtensions
    {
        public static IEnumerable<T> DequeueRange<T>(this Queue<T> queue, int count)
        {
            int i = 0;

            while (queue.Count > 0 && i < count)
            {
                yield return queue.Dequeue();
                i += 1;
            }
        }

        public static IEnumerable<T> DequeueRange<T>(this ConcurrentQueue<T> queue, int count)
        {
            int i = 0;

            // Checking count first means no item is taken and lost once count is reached.
            while (i < count && queue.TryDequeue(out T value))
            {
                yield return value;
                i += 1;
            }
        }
    }
}
