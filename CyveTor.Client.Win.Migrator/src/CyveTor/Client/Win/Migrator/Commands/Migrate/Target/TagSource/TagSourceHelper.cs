/*
 * Turns source tag-source instances and their caches into target objects.
 * CreateTagSourceInstanceDocuments reads the source documents and sends each one through
 * MigrateSettings. That method dispatches on ServiceProviderId to a provider helper or passes the
 * document through. Each surviving document is then paired with its source DocumentId.
 * CreateTagSourceInstanceCacheDocuments uses a map from source ids to migrated instance ids to
 * pick each cache and relabel it.
 */
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagSource;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagSource.ServerTags;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagSource
{
    public static class TagSourceHelper
    {
        public static Tuple<int, TagSourceInstanceDocument>[] CreateTagSourceInstanceDocuments(SourceDatabaseReader sourceDatabaseReader, MigrationInfo migrationInfo, CancellationToken cancellationToken)
        {
            return sourceDatabaseReader
                .GetTagSourceInstanceDocuments(cancellationToken)
                .MigrateSettings(sourceDatabaseReader, migrationInfo, cancellationToken)
                .Select(x => Tuple.Create(x.DocumentId, Map(x)))
                .ToArray();
        }

        public static TagCombinationListDto[] CreateTagSourceInstanceCacheDocuments(SourceDatabaseReader sourceDatabaseReader, Dictionary<int, int> migratedTagSourceInstanceIdMap, CancellationToken cancellationToken)
        {
            // Materialized once so that each lookup below scans an array instead of re-enumerating
            // the source sequence.
            var sourceTagSourceInstanceCacheDocuments = sourceDatabaseReader
                .GetTagSourceInstanceCacheDocuments(cancellationToken)
                .ToArray();

            // Driven by the id map, not by the caches. A source id with no cache maps to null and
            // is filtered out. A cache whose id is not a key is skipped. When several caches share
            // an id, only the first is used.
            return migratedTagSourceInstanceIdMap
                .Select(x => Map(sourceTagSourceInstanceCacheDocuments.FirstOrDefault(y => y.TagSourceInstanceId == x.Key), x.Value))
                .Where(x => x != null)
                .ToArray();
        }

        /// <summary>
        /// Runs lazily, so each document is migrated only when the caller enumerates it. Helpers
        /// such as ServerTagsHelper change the document in place at that moment. A null returned by
        /// a provider helper removes that document from the output.
        /// </summary>
        private static IEnumerable<SourceTagSourceInstanceDocument> MigrateSettings(this IEnumerable<SourceTagSourceInstanceDocument> documents, SourceDatabaseReader sourceDatabaseReader, MigrationInfo migrationInfo, CancellationToken cancellationToken)
        {
            foreach (var document in documents)
            {
                switch (document.ServiceProviderId)
                {
                    case WellKnownTagSourceProvider.ServerTags:
                        {
                            var migratedDocument = ServerTagsHelper.MigrateDocument(document, migrationInfo);
                            if (migratedDocument != null)
                            {
                                yield return migratedDocument;
                            }
                        }
                        break;
                    case WellKnownTagSourceProvider.MyProjectsData:
                        {
                            var migratedDocument = FreshBooks.FreshBooksHelper.MigrateDocument(document, sourceDatabaseReader, cancellationToken);
                            if (migratedDocument != null)
                            {
                                yield return migratedDocument;
                            }
                        }
                        break;
                    // Documents from any other provider pass through with their settings
                    // unchanged. Null entries are dropped here.
                    default:
                        if (document != null)
                        {
                            yield return document;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// This constructor leaves TagSourceInstanceId, UpdatedUtcTime and Timestamp at their
        /// defaults. The source DocumentId travels beside the result in the tuple instead.
        /// </summary>
        private static TagSourceInstanceDocument Map(SourceTagSourceInstanceDocument sourceDocument)
        {
            var result = new TagSourceInstanceDocument();
            result.ServiceProviderId = sourceDocument.ServiceProviderId;
            result.Name = sourceDocument.Name;
            result.StartingTags = sourceDocument.StartingTags;
            result.IsApprovedTagSource = sourceDocument.IsApprovedTagSource;
            // A null SerializedSettings is replaced by an empty string before it is deserialized
            // into an ExpandoObject with the snake-case settings.
            result.Settings = JsonConvert.DeserializeObject<System.Dynamic.ExpandoObject>(sourceDocument.SerializedSettings ?? string.Empty, AppJsonConvenrtSettings.SnakeCaseSettings);

            return result;
        }

        /// <summary>
        /// Returns null when no cache was found so the caller can filter it out. Otherwise the list
        /// id is set to the migrated instance id, not the source one.
        /// </summary>
        private static TagCombinationListDto Map(SourceTagSourceInstanceCacheDocument sourceDocument, int migratedTagSourceInstanceId)
        {
            if (sourceDocument == null)
            {
                return null;
            }

            var result = new TagCombinationListDto();
            result.TagCombinationListId = migratedTagSourceInstanceId;
            result.TagCombinations = sourceDocument.Tags.Select(x => new TagCombinationDto(x.Tags, x.Notes)).ToArray();
            result.Timestamp = sourceDocument.Timestamp;

            return result;
        }
    }
}
