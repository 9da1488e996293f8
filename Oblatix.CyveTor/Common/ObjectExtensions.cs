using System;

namespace Oblatix.CyveTor.Common
{
    public static class ObjectExtensions
    {
        /// <summary>Runs the action on the value and hands the value on.</summary>
        public static T Do<T>(this T value, Action<T> action)
        {
            action(value);
            return value;
        }
    }
}
