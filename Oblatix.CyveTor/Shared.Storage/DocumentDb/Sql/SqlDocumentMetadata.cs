using Shared.Storage.DocumentDb;

namespace Shared.Storage.DocumentDb.Sql
{
    /// <summary>What the database keeps beside a document, as the SQL document database gives it.</summary>
    public class SqlDocumentMetadata
    {
        public SqlDocumentMetadata(string documentId, DocumentTimestamp documentTimestamp)
        {
            DocumentId = documentId;
            DocumentTimestamp = documentTimestamp;
        }

        public string DocumentId { get; }

        public DocumentTimestamp DocumentTimestamp { get; }
    }
}
