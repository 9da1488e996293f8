using System;

namespace Shared.Storage
{
    public static class RandomSequenceExtensions
    {
        /// <summary>The position after the given one; the first position when none is given.</summary>
        public static RandomSequence GetNext(this RandomSequence current)
        {
            return new RandomSequence((current?.Sequence ?? 0) + 1, Random.Shared.Next());
        }
    }
}
