using System;
using System.Collections.Generic;
using System.Linq;

namespace Oblatix.CyveTor.Shared.Helpers
{
    public static class ValueExtensions
    {
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        /// <summary>The text, or null when it is empty.</summary>
        public static string NullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value) ? null : value;
        }

        /// <summary>The name a key shows: its last part after '/', or null for no key.</summary>
        public static string ToDisplayName(this string key)
        {
            return string.IsNullOrEmpty(key) ? null : key.Substring(key.LastIndexOf('/') + 1);
        }

        /// <summary>The value mapped, or null when there is none.</summary>
        public static TResult? Null<T, TResult>(this T? value, Func<T, TResult> map) where T : struct where TResult : struct
        {
            return value.HasValue ? map(value.Value) : (TResult?)null;
        }

        public static IEnumerable<T> AppendItem<T>(this IEnumerable<T> items, T item)
        {
            return items.Append(item);
        }
    }
}
