/*
 * Holds one Document row as DbDocumentQuery reads it: id, type, content text, update timestamp and
 * three string index columns.
 */
namespace ClientPlugins.Timelines.CyveTorDatabase.DBQueries
{
    public class DbDocument
    {
        public int DocumentId { get; set; }
        public string DocumentType { get; set; }
        public string Content { get; set; }
        public int UpdatedTimestamp { get; set; }
        public string Index1 { get; set; }
        public string Index2 { get; set; }
        public string Index3 { get; set; }
    }
}
