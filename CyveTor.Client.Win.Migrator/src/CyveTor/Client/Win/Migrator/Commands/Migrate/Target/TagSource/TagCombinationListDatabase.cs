/*
 * Stores tag combination lists in a document database. The constructor registers
 * TagCombinationListDto with auto ids, versioning and Timestamp as the unique key. A metadata hook
 * copies the stored key into TagCombinationListId and the revision into CacheTimestamp when
 * documents come back. SaveTagCombinationListAsync creates a new document and returns what the
 * database gives back.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Shared.Storage;
using Shared.Storage.DocumentDb;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagSource
{
    public class TagCombinationListDto
    {
        public int TagCombinationListId { get; set; }
        public string Timestamp { get; set; }
        /// <summary>
        /// Filled from the stored document revision by the metadata hook, not by callers.
        /// </summary>
        public string CacheTimestamp { get; set; }
        public TagCombinationDto[] TagCombinations { get; set; }
    }

    /// <summary>
    /// Tags and notes are set only by the constructor, and the array is exposed as passed in.
    /// </summary>
    public class TagCombinationDto
    {
        private readonly string[] tags;
        private readonly string notes;

        public string[] Tags => tags;
        public string Notes => notes;

        public TagCombinationDto(string[] tags, string notes)
        {
            this.tags = tags;
            this.notes = notes;
        }
    }

    public class TagCombinationListDatabase
    {
        private readonly DocumentDatabase documentDatabase;

        public TagCombinationListDatabase(DocumentDatabase documentDatabase)
        {
            this.documentDatabase = documentDatabase;

            documentDatabase.Configure(
                DocumentConfiguration.Create<TagCombinationListDto>()
                    .WithName("TagCombinationListId")
                    .WithAutoId(x => x.TagCombinationListId, false)
                    .WithVersioning()
                    .WithKey(x => x.Timestamp, x => Serializer.DeserializeUtf8<string>(x))
                    .WithUniqueIndex(x => x.Timestamp)
                    .WithMetadata((x, m) =>
                    {
                        x.TagCombinationListId = Convert.ToInt32(m.Key);
                        x.CacheTimestamp = m.Revision;
                        return x;
                    })
            );
        }

        public async Task<TagCombinationListDto> SaveTagCombinationListAsync(
            TagCombinationListDto tagCombinationListDto,
            CancellationToken cancellationToken)
        {
            // ConfigureAwait(false) lets the continuation run without returning to the caller's
            // synchronization context.
            return await documentDatabase.CreateAsync(
                tagCombinationListDto,
                cancellationToken)
                .ConfigureAwait(
                    false);
        }
    }
}
