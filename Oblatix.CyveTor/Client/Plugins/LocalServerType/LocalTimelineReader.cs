/*
 * Reads a local timeline's change log from SQLite and rebuilds its entities in memory. ReadAsync
 * picks the connection string, fetches the changes for the timeline's key inside a transaction and
 * hands them to Replay. Replay walks the changes in the order given and creates one entity for
 * each change of a known type. It keeps folders, groups and group lists in dictionaries by change
 * id, so that later changes can link to them. The result pairs each entity with its change's
 * sequence and records the last change's sequence as the position.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Oblatix.CyveTor.Plugins;
using Oblatix.CyveTor.Plugins.Activities;
using Oblatix.CyveTor.Plugins.Folders;
using Oblatix.CyveTor.Plugins.GroupLists;
using Oblatix.CyveTor.Plugins.Groups;
using Oblatix.CyveTor.Plugins.Timelines;
using Oblatix.CyveTor.Shared.AppSettings;
using Shared.Storage.Databases.Sql;
using Shared.Storage.Databases.Sql.Timelines;
using Shared.Storage.Serialization.Dtos;
using Shared.Storage.Sqlite;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Schema;

namespace Oblatix.CyveTor.Client.Plugins.LocalServerType
{
    /// <summary>
    /// Reads a local timeline from the local database (<c>CyveTorCore.db</c> in the data directory, where the migrator
    /// puts it; else the setting <c>ConnectionString</c>): its change log, whose key is the timeline's key, replayed
    /// into the entities that the timeline type's factories make. Each change makes one entity, whose id is the change's id.
    /// </summary>
    public class LocalTimelineReader
    {
        private const string DatabaseFileName = "CyveTorCore.db";

        private readonly GlobalAppSettings _globalAppSettings;
        private readonly SqliteSqlDatabaseProvider _databaseProvider;
        private readonly SqliteConnectionStringFactory _connectionStringFactory;
        private readonly TimelineDbProvider _timelineDatabaseProvider;
        private readonly ITimelineEntityFactory _timelineEntityFactory;

        public LocalTimelineReader(GlobalAppSettings globalAppSettings, SqliteSqlDatabaseProvider databaseProvider, SqliteConnectionStringFactory connectionStringFactory, TimelineDbProvider timelineDatabaseProvider, ITimelineEntityFactory timelineEntityFactory)
        {
            _globalAppSettings = globalAppSettings;
            _databaseProvider = databaseProvider;
            _connectionStringFactory = connectionStringFactory;
            _timelineDatabaseProvider = timelineDatabaseProvider;
            _timelineEntityFactory = timelineEntityFactory;
        }

        public async Task<LocalTimelineContent> ReadAsync(Timeline timeline)
        {
            // A new settings snapshot is taken on every read, so a changed data directory takes
            // effect on the next read.
            var settings = _globalAppSettings.GetSnapshot();
            var databasePath = Path.Combine(settings.DataDirectory, DatabaseFileName);
            // The file check runs on each read: when the file exists the factory builds the string
            // from its path; otherwise the ConnectionString setting is used.
            var connectionString = File.Exists(databasePath) ? _connectionStringFactory.Create(databasePath, null, false) : settings.GetOrDefault<string>("ConnectionString");
            ChangeDto[] changes;

            // The transaction brackets only the fetch and is disposed before Replay, which works
            // on the array already loaded.
            using (var transaction = await _databaseProvider.Get(new SqlConnectionInfo("Sqlite", connectionString, null)).BeginTransaction(CancellationToken.None).ConfigureAwait(false))
            {
                changes = await _timelineDatabaseProvider.GetChangesAsync(transaction, timeline.TimelineKey, CancellationToken.None).ConfigureAwait(false);
            }

            return Replay(timeline, changes);
        }

        /// <summary>
        /// A change may refer only to folders, groups and group lists that earlier changes created:
        /// lookups index the dictionaries directly and throw KeyNotFoundException for an id not yet
        /// seen.
        /// </summary>
        private LocalTimelineContent Replay(Timeline timeline, ChangeDto[] changes)
        {
            var folders = new Dictionary<int, Folder>();
            var groups = new Dictionary<int, Group>();
            var groupLists = new Dictionary<int, GroupList>();
            var entities = new List<KeyValuePair<int, TimelineEntity>>();

            foreach (var change in changes)
            {
                var values = change.Values;
                TimelineEntity entity;

                // The default branch skips unknown entity types, so they add no entity, but the
                // last change's sequence still sets the position.
                switch (change.EntityType)
                {
                    case EntityTypes.Folder:
                        var folder = _timelineEntityFactory.Create<Folder>(timeline);
                        folder.FolderId = change.Id;
                        folder.Key = Get<string>(values, SchemaColumns.Folder.Id);
                        // A user display name that is present and not null takes precedence over
                        // the stored one.
                        folder.DisplayName = Get<string>(values, SchemaColumns.Folder.UserDisplayName) ?? Get<string>(values, SchemaColumns.Folder.DisplayName);
                        // Assigning by index means a later change with the same id replaces the
                        // earlier entity for later lookups, while both stay in the entity list.
                        entity = folders[change.Id] = folder;
                        break;
                    case EntityTypes.Group:
                        var group = _timelineEntityFactory.Create<Group>(timeline);
                        group.GroupId = change.Id;
                        group.Key = Get<string>(values, SchemaColumns.Group.Key);
                        group.DisplayKey = Get<string>(values, SchemaColumns.Group.TokenColumnValue);
                        group.DisplayName = Get<string>(values, SchemaColumns.Group.UserDisplayName) ?? Get<string>(values, SchemaColumns.Group.DisplayName);
                        group.Folder = Find(folders, Get<int?>(values, SchemaColumns.Group.FolderId));
                        entity = groups[change.Id] = group;
                        break;
                    case EntityTypes.GroupList:
                        var groupList = _timelineEntityFactory.Create<GroupList>(timeline);
                        groupList.GroupListId = change.Id;
                        // A missing or null id list gives an empty group list; each id must name a
                        // group replayed earlier.
                        groupList.Groups = (Get<int[]>(values, SchemaColumns.GroupList.GroupIds) ?? new int[0]).Select(id => groups[id]).ToArray();
                        entity = groupLists[change.Id] = groupList;
                        break;
                    case EntityTypes.Activity:
                        var activity = _timelineEntityFactory.Create<Activity>(timeline);
                        // The interval is read as a two-element array of start and end; if it is
                        // missing, indexing it throws.
                        var timeInterval = Get<DateTime[]>(values, SchemaColumns.Activity.TimeInterval);
                        var isActive = Get<bool?>(values, SchemaColumns.Activity.IsActive);
                        activity.ActivityId = change.Id;
                        activity.DisplayName = Get<string>(values, SchemaColumns.Activity.Title);
                        activity.StartTime = timeInterval[0];
                        activity.EndTime = timeInterval[1];
                        activity.Group = Find(groups, Get<int?>(values, SchemaColumns.Activity.GroupId));
                        activity.GroupList = Find(groupLists, Get<int?>(values, SchemaColumns.Activity.GroupListId));
                        // IsActive is set only when the change stores it; otherwise the value from
                        // the factory stays.
                        if (isActive.HasValue)
                        {
                            activity.IsActive = isActive.Value;
                        }

                        entity = activity;
                        break;
                    default:
                        continue;
                }

                // SourceId is the change id as text, the same id that keys the dictionaries.
                entity.SourceId = change.Id.ToString();
                // The key is the change's sequence, which GetEntitiesAfter compares with a
                // timestamp; with sequences 5, 6 and 7, an update after 6 returns only the entity
                // from 7.
                entities.Add(new KeyValuePair<int, TimelineEntity>(change.SortKey.Sequence, entity));
            }

            // An empty change log gives position 0.
            return new LocalTimelineContent(entities.ToArray(), changes.Length > 0 ? changes.Last().SortKey.Sequence : 0);
        }

        private static T Find<T>(Dictionary<int, T> entities, int? id) where T : class
        {
            // A null id means no link; a set id must be in the dictionary, or the indexer throws.
            return id.HasValue ? entities[id.Value] : null;
        }

        /// <summary>A value as the change's JSON gave it (whole numbers as longs, lists as arrays), in the type asked for.</summary>
        private static T Get<T>(Dictionary<string, object> values, string name)
        {
            // The round trip through JToken converts the stored form, such as a long 3 to an int?
            // 3 or a list of numbers to an int[]; a missing or null value gives default(T), such
            // as null for string or int?.
            return values.TryGetValue(name, out var value) && value != null ? JToken.FromObject(value).ToObject<T>() : default;
        }
    }
}
