/*
 * Writes a group timeline's change log into a SQLite database with the migrator's storage code. It
 * then reads the log back through the local source plug-in's day loader, day updater and search
 * fetcher. The constructor loads the plug-in host on a temporary directory and creates a timeline
 * whose key matches the change log's key. Each test first writes a batch of six changes: a folder,
 * two groups and three activities. The update test adds a second batch. Next and the id maps keep
 * change ids and references consistent, so the replayed entities link to each other.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ClientPlugins.Core;
using CommonPlugins.Core;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Core;
using CyveTor.Tests.Plugins;
using Oblatix.CyveTor.Client.ActivityTimelines;
using Oblatix.CyveTor.Client.Views.DayView;
using Oblatix.CyveTor.Common.Core;
using Oblatix.CyveTor.Plugins.Timelines;
using Shared.Storage;
using Shared.Storage.DatabaseInitialization;
using Shared.Storage.Databases.Sql;
using Shared.Storage.Databases.Sql.Timelines;
using Shared.Storage.Serialization.Dtos;
using Shared.Storage.Sqlite;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Schema;
using Xunit;

namespace CyveTor.Tests.LocalSource
{
    /// <summary>A local timeline whose change log the migrator's storage code writes, read through the local source as the host loads it.</summary>
    public class LocalSourceTests
    {
        /// <summary>
        /// The change log's key. The timeline gets the same key so the local source reads this log.
        /// </summary>
        private const string Key = "projects";
        private static readonly DateTime May2 = new DateTime(2024, 5, 2);
        /// <summary>
        /// Maps source group ids to the change ids under which their Group changes are written: 21
        /// to 2, 22 to 3 and 23 to 7. Activities and group lists that name a source group therefore
        /// resolve to that change.
        /// </summary>
        private static readonly Dictionary<int, int> GroupIds = new Dictionary<int, int> { { 21, 2 }, { 22, 3 }, { 23, 7 } };
        private readonly string _directory = Directory.CreateTempSubdirectory("cyvetor-local").FullName;
        private readonly SourceTypeRegistry _sourceTypes;
        private readonly Timeline _timeline;
        /// <summary>
        /// Advanced by Next before each change, starting from its default value in each test
        /// instance.
        /// </summary>
        private RandomSequence _sortKey;

        public LocalSourceTests()
        {
            // Both plug-in assemblies are loaded into a host whose data directory is the one the
            // database is written to.
            var container = PluginHostFixture.Load(_directory, typeof(GenericGroupTimelinePlugin).Assembly, typeof(LocalSourcePlugin).Assembly);
            _sourceTypes = container.GetInstance<SourceTypeRegistry>();
            // The timeline's type name is the Group change-log schema, the same schema the log is
            // created with.
            _timeline = container.GetInstance<ITimelineFactory>().Create(Timeline.CurrentSchemaVersion, ChangeLogSchemas.Group);
            _timeline.TimelineKey = Key;
            _timeline.SourceTypeName = LocalSourcePlugin.SourceTypeName;
        }

        [Fact]
        public async Task DayLoadReplaysTheChangeLogIntoTheDaysActivitiesWithGroupsFoldersAndPosition()
        {
            await WriteFirstBatchAsync();
            var completion = new TaskCompletionSource<(Dictionary<Timeline, DayViewLoadResult>, Exception)>();

            // No prior state and a one-day range. The callback stores result and error together,
            // so both are checked after the one-minute wait.
            _sourceTypes.DayViewLoaders[LocalSourcePlugin.SourceTypeName].BeginLoad(new Dictionary<Timeline, object> { { _timeline, null } }, May2, May2.AddDays(1), (r, e) => completion.TrySetResult((r, e)));
            var (results, error) = await completion.Task.WaitAsync(TimeSpan.FromMinutes(1));

            Assert.Null(error);
            // After six changes the load reports timestamp 6. The update test passes that value
            // back as its starting point.
            Assert.Equal(6, results[_timeline].Timestamp);
            // Only the two activities on this day appear; Planning lies on the next day. Internal
            // has no folder, so its null folder name leaves two spaces in the string.
            Assert.Equal(new[] { "Design review ACME in Clients 09:00", "Mail Internal in  11:00" }, results[_timeline].Activities.OrderBy(a => a.StartTime)
                .Select(a => $"{a.DisplayName} {a.Group.DisplayName} in {a.Group.Folder?.DisplayName} {a.StartTime:HH:mm}"));
            Assert.Equal("Clients", results[_timeline].Folders.Single().DisplayName);
        }

        [Fact]
        public async Task UpdatesAfterATimestampGiveWhatTheLaterChangesMade()
        {
            await WriteFirstBatchAsync();
            // The second batch adds group Beta as change 7, a group list of source groups 21 and
            // 23 as change 8, and an activity pointing at group list 31, which the Activity helper
            // maps to change 8.
            await WriteBatchAsync(2,
                Next(EntityTypes.Group, 7, EntityValueFactory.CreateGroup(ChangeLogSchemas.Group, new SourceGroup(23, "Beta", 0, null, null, null, null, "beta", false, false), GroupIds)),
                Next(EntityTypes.GroupList, 8, EntityValueFactory.CreateGroupList(new SourceGroupList(31, false, null, new[] { 21, 23 }), GroupIds)),
                Next(EntityTypes.Activity, 9, Activity(null, "Beta call", May2.AddHours(14), 31)));
            var completion = new TaskCompletionSource<(Dictionary<Timeline, DayViewUpdateResult>, Exception)>();

            // Timestamp 6, the first batch's last, asks only for what changes 7 to 9 did.
            _sourceTypes.DayViewUpdaters[LocalSourcePlugin.SourceTypeName].BeginGetUpdates(new Dictionary<Timeline, object> { { _timeline, 6 } }, May2, May2.AddDays(1), (r, e) => completion.TrySetResult((r, e)), null);
            var (results, error) = await completion.Task.WaitAsync(TimeSpan.FromMinutes(1));

            Assert.Null(error);
            var update = results[_timeline];
            Assert.Equal(9, update.Timestamp);
            // The activity's groups come from the group list, in its order: 21, then 23.
            Assert.Equal("Beta call: ACME, Beta", $"{update.UpdatedActivities.Single().DisplayName}: {string.Join(", ", update.UpdatedActivities.Single().Groups.Select(g => g.DisplayName))}");
            Assert.Equal("Beta", update.UpdatedGroups.Single().DisplayName);
            // The activity refers to the same group list object the update reports.
            Assert.Same(update.UpdatedGroupLists.Single(), update.UpdatedActivities.Single().GroupList);
            // No folder changed after timestamp 6.
            Assert.Empty(update.UpdatedFolders);
        }

        [Fact]
        public async Task SearchGivesTheActivitiesOfTheDaysNewestFirstThatMatchTheQuery()
        {
            await WriteFirstBatchAsync();
            var fetcher = _sourceTypes.ActivityFetchers[LocalSourcePlugin.SourceTypeName];
            // The fetcher takes whole day numbers. Ticks divided by ticks per day gives the count
            // of days since DateTime.MinValue, so day + 1 is the next day.
            var day = (int)(May2.Ticks / TimeSpan.TicksPerDay);

            // The range includes its end day, so the next day's Planning comes first, newest
            // first.
            Assert.Equal(new[] { "Planning", "Mail", "Design review" }, fetcher.Enumerate(_timeline, day, day + 1, null, false).Select(a => a.DisplayName));
            // The query matches the title regardless of case.
            Assert.Equal("Design review", fetcher.Enumerate(_timeline, day, day + 1, "REVIEW", false).Single().DisplayName);
            // Planning, the only item on the next day, does not match review.
            Assert.Empty(fetcher.Enumerate(_timeline, day + 1, day + 1, "review", false));
        }

        /// <summary>
        /// Changes 1 to 6: folder Clients, a group in that folder, Internal with no folder, and
        /// three activities, the last of them on the next day. The group's own folder map sends
        /// source folder 11 to change 1.
        /// </summary>
        private Task WriteFirstBatchAsync()
        {
            return WriteBatchAsync(1,
                Next(EntityTypes.Folder, 1, EntityValueFactory.CreateFolder(ChangeLogSchemas.Group, new SourceFolder(11, "clients", null, FolderStructure_v4.ParsePath("Clients")))),
                Next(EntityTypes.Group, 2, EntityValueFactory.CreateGroup(ChangeLogSchemas.Group, new SourceGroup(21, "ACME", 0, null, null, 11, null, "acme", false, false), new Dictionary<int, int> { { 11, 1 } })),
                Next(EntityTypes.Group, 3, EntityValueFactory.CreateGroup(ChangeLogSchemas.Group, new SourceGroup(22, "Internal", 0, null, null, null, null, "internal", false, false), GroupIds)),
                Next(EntityTypes.Activity, 4, Activity(21, "Design review", May2.AddHours(9))),
                Next(EntityTypes.Activity, 5, Activity(22, "Mail", May2.AddHours(11))),
                Next(EntityTypes.Activity, 6, Activity(21, "Planning", May2.AddDays(1).AddHours(9))));
        }

        private Change Next(string entityType, int id, EntityValues values)
        {
            // Each change gets the next sort key, so the log keeps creation order. WriteBatchAsync
            // records the last key's sequence.
            _sortKey = _sortKey.GetNext();
            return new Change(_sortKey, entityType, id, values);
        }

        private static EntityValues Activity(int? groupId, string title, DateTime start, int? groupListId = null)
        {
            // Every activity lasts one hour. The other constructor values are the same for all
            // activities, and no assertion reads them.
            var activity = new SourceActivity(1, "key", default, 1, null, 1, "guid") { GroupId = groupId, GroupListId = groupListId, Title = title, StartLocalTime = start, EndLocalTime = start.AddHours(1) };
            // Source group list 31 maps to change 8, where the second batch writes it. The
            // remaining maps are empty.
            return EntityValueFactory.CreateActivity(ChangeLogSchemas.Group, activity, new Dictionary<int, string>(), GroupIds, new Dictionary<int, int> { { 31, 8 } }, new Dictionary<int, int>());
        }

        // Writes a batch of changes as the migrator does: the change log with the first batch, each batch's content and change rows.
        private async Task WriteBatchAsync(int batchId, params Change[] changes)
        {
            // Each batch reopens the same database file in the test's directory, so the second
            // batch adds to the first.
            var connectionString = new SqliteConnectionStringFactory().Create(Path.Combine(_directory, "CyveTorCore.db"), null, true);
            var database = new SqliteSqlDatabaseProvider().Get(new SqlConnectionInfo("Sqlite", connectionString, null));
            var coreDatabase = new TargetCoreDatabase(new SqlDocumentDatabase(), new TimelineDbProvider());
            await new DatabaseInitializationService(database).StartAsync(CancellationToken.None);

            using (var transaction = await database.BeginTransaction(CancellationToken.None))
            {
                // Only the first batch creates the change log; later batches add to it.
                if (batchId == 1)
                {
                    await coreDatabase.CreateChangeLogAsync(transaction, Key, ChangeLogSchemas.Group, CancellationToken.None);
                }

                // The batch content is the changes, turned into DTOs and serialized as UTF-8 under
                // the batch id.
                await coreDatabase.CreateContentRowAsync(transaction, Key, batchId, Serializer.SerializeUtf8(changes.Select(ChangeDto.CreateFrom).ToArray()), CancellationToken.None);
                // The change row pairs the last change's sort-key sequence with the batch id.
                await coreDatabase.CreateChangeRowAsync(transaction, Key, changes.Last().SortKey.Sequence, batchId, CancellationToken.None);
                // Commit makes the batch part of the log. Without it, the transaction ends
                // uncommitted when it is disposed.
                transaction.Commit();
            }
        }
    }
}
