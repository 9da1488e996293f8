using System;
using System.Linq;

namespace Oblatix.CyveTor.Plugins.Timelines.ComputerUsage
{
    /// <summary>
    /// The keys of the computer usage groups. A group's key is the key's hash: the key behind a fixed prefix.
    /// </summary>
    public static class ComputerUsageKeys
    {
        public const string Active = "Active";
        public const string Away = "Away";
        public const string SessionLocked = "SessionLocked";
        public const string PowerOff = "PowerOff";

        private const string KeyHashPrefix = "CyveTor/ComputerUsage/";
        private const string TranslationKeyPrefix = "CyveTor.ComputerUsage.";

        private static readonly string[] Keys = { Active, Away, SessionLocked, PowerOff };

        public static string GetKeyHash(string key)
        {
            return KeyHashPrefix + key;
        }

        public static string GetDisplayKeyFromKeyHash(string keyHash)
        {
            return keyHash.StartsWith(KeyHashPrefix, StringComparison.Ordinal) ? keyHash.Substring(KeyHashPrefix.Length) : keyHash;
        }

        /// <summary>The translation key of a group's key, or null when the key is none of the computer usage keys.</summary>
        public static string GetTranslationKeyFromKey(string keyHash)
        {
            var key = Keys.FirstOrDefault(k => GetKeyHash(k) == keyHash);
            return key == null ? null : TranslationKeyPrefix + key;
        }
    }
}
