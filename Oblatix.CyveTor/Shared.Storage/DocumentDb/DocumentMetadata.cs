/*
 * Immutable record of a stored document's key, revision and last write time. DocumentConfiguration
 * fills both revision and time from a single write timestamp.
 */
using System;

namespace Shared.Storage.DocumentDb
{
    /// <summary>What the database keeps beside a document.</summary>
    public class DocumentMetadata
    {
        public DocumentMetadata(string key, string revision, DateTime updatedUtc)
        {
            Key = key;
            Revision = revision;
            UpdatedUtc = updatedUtc;
        }

        public string Key { get; }

        public string Revision { get; }

        public DateTime UpdatedUtc { get; }
    }
}
