/*
 * Checks whether a command-line argument name matches a key, ignoring case. If it does, the value
 * is validated and applied, and the method reports whether the argument was taken.
 */
using System;

namespace CyveTor.Client.Win.Migrator.Commands
{
    public static class CommandArgumentHelper
    {
        /// <summary>
        /// The single function acts as the validator here, so it has to store the value itself. Its
        /// result decides the return value, and the follow-up action does nothing.
        /// </summary>
        public static bool TryParse(
            string arg, string value, string key,
            Func<string, bool> set)
            => TryParse(arg, value, key, set, _ => { });

        public static bool TryParse(
            string arg, string value, string key,
            Func<string, bool> isValid, Action<string> set)
        {
            if (arg.Equals(key, StringComparison.OrdinalIgnoreCase))
            {
                if (isValid(value))
                {
                    set(value);

                    return true;
                }
            }

            return false;
        }
    }
}
