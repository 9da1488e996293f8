/*
 * Names which documents a read selects. All holds a null id, meaning every document of the
 * collection, and WhereDocumentId returns a new query without changing the current one.
 */
namespace Shared.Storage.DocumentDb
{
    public class DocumentQuery
    {
        public static readonly DocumentQuery All = new DocumentQuery(null);

        private DocumentQuery(string documentId)
        {
            DocumentId = documentId;
        }

        /// <summary>The one document asked for; null for all.</summary>
        public string DocumentId { get; }

        public DocumentQuery WhereDocumentId(string documentId)
        {
            return new DocumentQuery(documentId);
        }
    }
}
