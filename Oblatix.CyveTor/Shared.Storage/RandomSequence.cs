using System;

namespace Shared.Storage
{
    /// <summary>
    /// A position in a sequence of changes: a number that grows by one with each change, with a random value that
    /// tells apart changes of one number made on different devices.
    /// </summary>
    public class RandomSequence : IEquatable<RandomSequence>
    {
        public RandomSequence(int sequence, int randomValue)
        {
            Sequence = sequence;
            RandomValue = randomValue;
        }

        public int Sequence { get; }

        public int RandomValue { get; }

        public bool Equals(RandomSequence other)
        {
            return other != null && other.Sequence == Sequence && other.RandomValue == RandomValue;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as RandomSequence);
        }

        public override int GetHashCode()
        {
            return unchecked(Sequence * 397 ^ RandomValue);
        }

        public override string ToString()
        {
            return $"{Sequence}.{RandomValue}";
        }
    }
}
