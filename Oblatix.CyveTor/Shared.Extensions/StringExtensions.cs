/*
 * Null, empty or whitespace-only text, such as "  ", gives the replacement instead.
 */
namespace Shared.Extensions
{
    public static class StringExtensions
    {
        public static string IfNullOrWhiteSpace(this string value, string replacement)
        {
            return string.IsNullOrWhiteSpace(value) ? replacement : value;
        }
    }
}
