/*
 * Lazily removes up to a given number of items from a plain or concurrent queue. It stops early
 * when the queue runs out.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace ManicTime.Client.Win.Migrator.Infrastructure
{
    public static class QueueExtensions
    {
        public static IEnumerable<T> DequeueRange<T>(this Queue<T> queue, int count)
        {
            int counter = 0;

            // Items leave the queue only as the caller enumerates. Stopping the enumeration early
            // leaves the rest queued, and a count of zero or less takes nothing.
            while (queue.Count > 0 && counter < count)
            {
                ++counter;
                yield return queue.Dequeue();
            }
        }

        public static IEnumerable<T> DequeueRange<T>(this ConcurrentQueue<T> queue, int count)
        {
            var counter = 0;

            while (!queue.IsEmpty && counter < count)
            {
                ++counter;

                // Another consumer may empty the queue between the IsEmpty check and TryDequeue,
                // so a failed dequeue ends the range.
                if (!queue.TryDequeue(out var item))
                {
                    break;
                }

                yield return item;
            }
        }
    }
}
