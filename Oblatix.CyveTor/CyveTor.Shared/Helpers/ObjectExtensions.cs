using System;

namespace CyveTor.Shared.Helpers
{
    public static class ObjectExtensions
    {
        /// <summary>Changes an object and gives it back.</summary>
        public static T Set<T>(this T value, Action<T> set)
        {
            set(value);
            return value;
        }
    }
}
