/*
 * Saves target tag-source instances through a document database. The constructor first registers
 * this document type's indexes on the database: a single index on TagSourceInstanceId, rendered as
 * a string, plus indexes from Timestamp and UpdatedUtcTime. Because of that, SaveAsync must be
 * called on a constructed instance. It creates each document under that configuration and returns
 * the library's result.
 */
using Shared.Storage.DocumentDb;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagSource
{
    public class TagSourceInstanceDatabase
    {
        private readonly DocumentDatabase documentDatabase;

        public TagSourceInstanceDatabase(DocumentDatabase documentDatabase)
        {
            this.documentDatabase = documentDatabase;

            this.documentDatabase.Configure<TagSourceInstanceDocument>(c => c
                .WithSingleIndex(
                    x => x.TagSourceInstanceId,
                    x => x.TagSourceInstanceId.ToString(),
                    true)
                .WithIndexFrom(x => x.Timestamp)
                .WithIndexFrom(x => x.UpdatedUtcTime));
        }

        public async Task<TagSourceInstanceDocument> SaveAsync(TagSourceInstanceDocument tagSourceInstance, CancellationToken cancellationToken)
        {
            return await this.documentDatabase.CreateAsync(tagSourceInstance, cancellationToken).ConfigureAwait(false);
        }
    }
}
