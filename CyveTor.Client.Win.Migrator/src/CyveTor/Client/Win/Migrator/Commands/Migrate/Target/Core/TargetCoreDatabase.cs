/*
 * Writes migrated data into the target store: environment, view timeline and change log documents
 * go through one SQL-backed document database, while change rows, content rows and named sequence
 * values go straight into tables through the caller's transaction. The constructor registers how
 * each of the three document types maps its id and timestamp onto document metadata, so those
 * mappings are in place before any get, create or update on them. Every method takes the caller's
 * transaction, so one migration step can group a view, its change log, its tables and their rows.
 * A view timeline is written only when the plugin helper accepts the source timeline.
 */
using Oblatix.CyveTor.Common;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins;
using Shared.Storage.Databases;
using Shared.Storage.Databases.Sql;
using Shared.Storage.Databases.Sql.Timelines;
using Shared.Storage.Databases.Sql.Timelines.Dto;
using Shared.Storage.DocumentDb;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Core
{
    public class TargetCoreDatabase
    {
        private readonly SqlDocumentDatabase _documentDatabase;
        private readonly ISqlTimelineDatabaseProvider _timelineDatabaseProvider;

        public TargetCoreDatabase(SqlDocumentDatabase documentDatabase, ISqlTimelineDatabaseProvider timelineDatabaseProvider)
        {
            _documentDatabase = documentDatabase;
            _timelineDatabaseProvider = timelineDatabaseProvider;

            // Primary is the document id and Secondary the timestamp, converted through
            // TimestampHelper; the metadata action copies the stored id and timestamp back onto
            // the pair, so a pair coming back from the database carries the values held in its
            // metadata.
            _documentDatabase.Configure<StringPair>(configuration =>
            {
                configuration
                    .HasDocumentId(x => x.Primary, s => s)
                    .HasDocumentTimestamp(x => x.Secondary, key => TimestampHelper.ToTimestamp(key))
                    .SetDocumentMetadataAction((k, metadata) =>
                    {
                        k.Primary = metadata.DocumentId;
                        k.Secondary = metadata.DocumentTimestamp;
                        return k;
                    });
            });

            // TimelineId is mapped as a calculated id, while TimelineKey is the document id; two
            // timestamp mappings are declared, but the metadata action writes back only
            // TimelineKey and UpdatedUtcTime, so Timestamp is not refreshed from metadata.
            _documentDatabase.Configure<ViewTimeline>(configuration =>
            {
                configuration
                    .HasCalculatedDocumentId(x => x.TimelineId)
                    .HasDocumentId(x => x.TimelineKey, s => s)
                    .HasDocumentTimestamp(x => x.Timestamp)
                    .HasDocumentTimestamp(x => x.UpdatedUtcTime, key => TimestampHelper.ToTimestamp(key))
                    .SetDocumentMetadataAction((k, metadata) =>
                    {
                        k.TimelineKey = metadata.DocumentId;
                        k.UpdatedUtcTime = metadata.DocumentTimestamp;
                        return k;
                    });
            });

            // ChangeLogKey is the document id, so GetChangeLogAsync can find a change log by its
            // key alone.
            _documentDatabase.Configure<ChangeLogDto>(configuration =>
            {
                configuration
                    .HasDocumentId(x => x.ChangeLogKey, s => s)
                    .HasDocumentTimestamp(x => x.Timestamp, key => TimestampHelper.ToTimestamp(key))
                    .SetDocumentMetadataAction((k, metadata) =>
                    {
                        k.ChangeLogKey = metadata.DocumentId;
                        k.Timestamp = metadata.DocumentTimestamp;
                        return k;
                    });
            });
        }

        public async Task<SqlChangeLog> GetChangeLogAsync(IDatabaseTransaction transaction, string changeLogKey, CancellationToken cancellationToken)
        {
            var query = DocumentQuery.All.WhereDocumentId(changeLogKey);
            // SingleOrDefault gives null when no change log has this key and throws if more than
            // one document matches.
            return (await _documentDatabase.GetAsync<ChangeLogDto>(transaction, query, cancellationToken).ConfigureAwait(false)).SingleOrDefault();
        }

        public async Task<SqlChangeLog> UpdateChangeLogAsync(IDatabaseTransaction transaction, SqlChangeLog changeLog, CancellationToken cancellationToken)
        {
            // The change log is cast to its document type so the database uses the ChangeLogDto
            // mapping registered in the constructor.
            return await _documentDatabase.UpdateAsync(transaction, (ChangeLogDto)changeLog, cancellationToken).ConfigureAwait(false);
        }

        public Task CreateEnvironmentDocumentAsync(IDatabaseTransaction transaction, string environmentId, CancellationToken cancellationToken)
        {
            // Only Primary, the environment id, is set; Secondary is left at its default.
            return _documentDatabase.CreateAsync(transaction, new StringPair
                                                 {
                                                     Primary = environmentId,
                                                 }, cancellationToken);
        }

        public Task<ViewTimeline> CreateViewTimelineAsync(IDatabaseTransaction transaction, SourceTimeline sourceTimeline, string timelineKey, MigrationInfo migrationInfo, CancellationToken cancellationToken)
        {
            // When the helper refuses the source timeline, the result is a completed task holding
            // null, and nothing is written.
            if (!TryGetTargetValues(sourceTimeline, timelineKey, migrationInfo, out string viewTimelineKey, out string schemaName, out string sourceAddress, out Dictionary<string, object> properties))
            {
                return Task.FromResult<ViewTimeline>(null);
            }

            // SchemaName, TimelineKey, SourceAddress and Properties come from the plugin helper,
            // while BaseSchemaName takes the source timeline's generic type name; the other fields
            // are copied unchanged.
            var dto = new ViewTimeline
                      {
                          TimelineId = sourceTimeline.TimelineId,
                          SchemaName = schemaName,
                          TimelineKey = viewTimelineKey,
                          BaseSchemaName = sourceTimeline.GenericTypeName,
                          DisplayOrder = sourceTimeline.DisplayOrder,
                          DisplayName = sourceTimeline.DisplayName,
                          UpdateInterval = sourceTimeline.UpdateInterval,
                          SourceAddress = sourceAddress,
                          SourceType = sourceTimeline.SourceTypeName,
                          Properties = properties,
                      };
            return _documentDatabase.CreateAsync(transaction, dto, cancellationToken);
        }

        /// <summary>Makes a timeline's change log: its document and its tables.</summary>
        public async Task<SqlChangeLog> CreateChangeLogAsync(IDatabaseTransaction transaction, string changeLogKey, string schemaKey, CancellationToken cancellationToken)
        {
            // The change log's tables are made before its document, inside the same transaction,
            // so later content and change rows have tables to land in.
            await _timelineDatabaseProvider.CreateTablesAsync(transaction, changeLogKey, cancellationToken).ConfigureAwait(false);

            // A new change log starts with the default batch size.
            var dto = new ChangeLogDto { ChangeLogKey = changeLogKey, SchemaKey = schemaKey, BatchSize = SqlChangeLog.DefaultBatchSize };
            return await _documentDatabase.CreateAsync(transaction, dto, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>Whether a source timeline migrates, and as what: its key, schema, source address and properties.</summary>
        private static bool TryGetTargetValues(SourceTimeline sourceTimeline, string timelineKey, MigrationInfo migrationInfo,
            out string viewTimelineKey, out string schemaName, out string sourceAddress, out Dictionary<string, object> properties)
        {
            // The helper takes sourceAddress before schemaName, the reverse of this method's
            // order; each out variable is passed by name, so every value still reaches the
            // matching output.
            return TimelinePluginsHelper.MigrateTargetValues(sourceTimeline, timelineKey, migrationInfo, out viewTimelineKey, out sourceAddress, out schemaName, out properties);
        }

        public Task CreateContentRowAsync(IDatabaseTransaction transaction, string changeLogKey, int contentId, byte[] content, CancellationToken cancellationToken)
        {
            // Gets the content table for this change log's key and inserts one row that pairs
            // contentId with the content bytes.
            var table = _timelineDatabaseProvider.CreateContentTable(changeLogKey);
            return transaction.InsertAsync(table,
                                           new[] { DbRow.Create(contentId, content) }, cancellationToken);
        }

        public Task CreateChangeRowAsync(IDatabaseTransaction transaction, string changeLogkey, int lastSequence, int contentId, CancellationToken cancellationToken)
        {
            // A table name cannot be a query parameter, so the key is passed through GetSafeName
            // and put into the text, while sequence and content id go in as parameters; the row
            // links a sequence number to a content row that has the same id.
            string query =
                $"INSERT INTO Change{TimelineDbProvider.GetSafeName(changeLogkey)} (Sequence, Identifier) VALUES (@LastSequence, @ContentId)";
            return transaction.ExecuteAsync(query,
                                            new[]
                                            {
                                                DbQueryParameter.Create("LastSequence", lastSequence),
                                                DbQueryParameter.Create("ContentId", contentId),
                                            },
                                            cancellationToken);
        }

        public async Task SetSequenceAsync(IDatabaseTransaction transaction, string name, int value, CancellationToken cancellationToken)
        {
            // Works as an upsert: an update first, then an insert only when no row has this name.
            // For example, with no row named "X", setting 5 updates nothing and inserts ("X", 5);
            // a later call with 7 updates that row to 7.
            var updateAffected = await transaction.ExecuteAsync("UPDATE [Sequence] SET [Value] = @Value WHERE [Name] = @Name",
                    new[]
                    {
                        DbQueryParameter.Create("Name", name),
                        DbQueryParameter.Create("Value", value),
                    },
                    cancellationToken)
                .ConfigureAwait(false);

            // Zero affected rows means no row has this name yet.
            if (updateAffected == 0)
            {
                await transaction.ExecuteAsync("INSERT INTO [Sequence] ([Name], [Value]) VALUES (@Name, @Value)",
                        new[]
                        {
                            DbQueryParameter.Create("Name", name),
                            DbQueryParameter.Create("Value", value),
                        },
                        cancellationToken)
                    .ConfigureAwait(false);
            }
        }
    }
}
