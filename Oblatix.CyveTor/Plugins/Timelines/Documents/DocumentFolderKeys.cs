using System;
using System.Linq;

namespace Oblatix.CyveTor.Plugins.Timelines.Documents
{
    /// <summary>
    /// The keys of the document timeline's own folders. A folder's key is the key's hash: the key behind a fixed prefix.
    /// </summary>
    public static class DocumentFolderKeys
    {
        public const string WebSites = "WebSites";
        public const string Files = "Files";

        private const string KeyHashPrefix = "CyveTor/Documents/";
        private const string TranslationKeyPrefix = "CyveTor.Documents.";

        private static readonly string[] Keys = { WebSites, Files };

        public static string GetKeyHash(string key)
        {
            return KeyHashPrefix + key;
        }

        public static string GetDisplayKeyFromKeyHash(string keyHash)
        {
            return keyHash.StartsWith(KeyHashPrefix, StringComparison.Ordinal) ? keyHash.Substring(KeyHashPrefix.Length) : keyHash;
        }

        /// <summary>The translation key of a folder's key, or null when the key is none of the document folder keys.</summary>
        public static string GetTranslationKeyFromKey(string keyHash)
        {
            var key = Keys.FirstOrDefault(k => GetKeyHash(k) == keyHash);
            return key == null ? null : TranslationKeyPrefix + key;
        }
    }
}
