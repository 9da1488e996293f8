using System;

namespace Shared.Storage.DocumentDb.Sql
{
    /// <summary>
    /// How the SQL document database keeps documents of a type: their id, their timestamp (an update is refused when
    /// it is not the stored one), and what it sets on a document it gives back.
    /// </summary>
    public class SqlDocumentConfiguration<T>
    {
        private Func<T, string> _id = _ => null;
        private Func<T, DocumentTimestamp> _timestamp = _ => default;
        private Func<T, SqlDocumentMetadata, T> _metadataAction = (document, _) => document;

        public SqlDocumentConfiguration<T> HasDocumentId(Func<T, string> id, Func<string, string> toDocumentId)
        {
            _id = document => toDocumentId(id(document));
            return this;
        }

        /// <summary>A member the metadata action works out from what the database keeps; it is not stored apart.</summary>
        public SqlDocumentConfiguration<T> HasCalculatedDocumentId(Func<T, int> id)
        {
            return this;
        }

        public SqlDocumentConfiguration<T> HasDocumentTimestamp(Func<T, string> timestamp)
        {
            return HasDocumentTimestamp(timestamp, TimestampHelper.ToTimestamp);
        }

        public SqlDocumentConfiguration<T> HasDocumentTimestamp<TValue>(Func<T, TValue> timestamp, Func<TValue, DocumentTimestamp> toTimestamp)
        {
            _timestamp = document => toTimestamp(timestamp(document));
            return this;
        }

        public SqlDocumentConfiguration<T> SetDocumentMetadataAction(Func<T, SqlDocumentMetadata, T> metadataAction)
        {
            _metadataAction = metadataAction;
            return this;
        }

        internal string GetId(T document) => _id(document);

        internal string GetTimestamp(T document) => _timestamp(document);

        internal T WithMetadata(T document, string id, DocumentTimestamp timestamp) => _metadataAction(document, new SqlDocumentMetadata(id, timestamp));
    }
}
