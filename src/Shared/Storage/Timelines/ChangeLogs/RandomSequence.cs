using System;

namespace Shared.Storage.Timelines.ChangeLogs
{
    /// <summary>
    /// Position in a change log's sequence: a random stream id fixed when the sequence starts,
    /// and a number counted up from 1.
    /// </summary>
    public class RandomSequence
    {
        public RandomSequence(string streamId, int number)
        {
            StreamId = streamId;
            Number = number;
        }

        public string StreamId { get; }

        public int Number { get; }
    }

    public static class RandomSequenceExtensions
    {
        /// <summary>
        /// The next position; a null sequence starts a new random stream at 1.
        /// </summary>
        public static RandomSequence Next(this RandomSequence sequence)
        {
            return sequence == null
                ? new RandomSequence(Guid.NewGuid().ToString("N"), 1)
                : new RandomSequence(sequence.StreamId, sequence.Number + 1);
        }
    }
}
