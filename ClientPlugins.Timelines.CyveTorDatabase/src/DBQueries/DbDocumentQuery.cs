/*
 * Lists the Document rows whose DocumentType equals a given string and maps each row into a
 * DbDocument.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Oblatix.CyveTor.Shared.Database;

namespace ClientPlugins.Timelines.CyveTorDatabase.DBQueries
{
    public class DbDocumentQuery
    {
        public DbDocumentQuery() { }

        /// <summary>
        /// The query object holds no filters; the type comes in with each call and is bound as a
        /// parameter rather than written into the SQL text. Rows come back in no stated order, and
        /// each DbDocument is built only as the sequence is iterated.
        /// </summary>
        public IEnumerable<DbDocument> Enumerate(IDbConnection connection, string documentType)
        {
            var sql = "select DocumentId, DocumentType, Content, UpdatedTimestamp, Index1, Index2, Index3 " +
                      "from Document where DocumentType = @DocumentType";

            var parms = new List<KeyValuePair<string, object>>();
            parms.Add(new KeyValuePair<string, object>("DocumentType", documentType));

            return connection.Enumerate(sql, parms.ToArray())
                .Select(x => new DbDocument
                {
                    DocumentId = x.Get<int>("DocumentId"),
                    DocumentType = x.Get<string>("DocumentType"),
                    Content = x.Get<string>("Content"),
                    UpdatedTimestamp = x.Get<int>("UpdatedTimestamp"),
                    Index1 = x.Get<string>("Index1"),
                    Index2 = x.Get<string>("Index2"),
                    Index3 = x.Get<string>("Index3"),
                });
        }
    }
}
