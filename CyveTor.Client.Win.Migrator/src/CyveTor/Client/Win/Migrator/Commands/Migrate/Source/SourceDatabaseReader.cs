/*
 * Reads a SQL Server Compact database file and turns its rows and stored JSON documents into
 * Source* objects: timelines, folders, groups, group lists, activities, statistics, settings, tag
 * sources, servers and plugin documents. Every public method opens its own connection through
 * CreateOpenedConnection and disposes it when done, and most also wrap their work in a root
 * operation from ApplicationOperationMonitor. Methods that return IEnumerable are iterators, so
 * nothing runs, not even opening the connection, until enumeration starts, and the connection
 * stays open until the enumeration finishes or the enumerator is disposed. Several readers run a
 * second query for each row on the same open connection to fill in more fields. The only state is
 * the connection string set in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Linq;
using System.Threading;
using Oblatix.CyveTor.Shared.Database;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.ActiveTag;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.PinnedTags;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.FreshBooks;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.QuickBooksExport;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.RecentSearch;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Server;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Statistics;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagShortcuts;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagSource;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Timesheets;
using CyveTor.Shared.Helpers;
using Newtonsoft.Json;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
    /// <summary>
    /// Holds nothing but the connection string, which is fixed at construction, so one instance can
    /// serve many calls; each call builds and disposes its own SqlCeConnection.
    /// </summary>
    public class SourceDatabaseReader
    {
        /// <summary>
        /// Built once by the constructor and read by CreateOpenedConnection for every new
        /// connection.
        /// </summary>
        readonly string _connectionString;

        const string SqlGroupFolderId = $@"
SELECT {nameof(SourceGroup.FolderId)}
FROM {SourceGroup.TableName}
WHERE {SourceGroup.GroupId_ColumnName} = @groupId";

        /// <summary>
        /// The password part is optional: with a null or empty password the string carries only the
        /// data source. For example, path C:\data.sdf and no password give "Data
        /// Source=C:\data.sdf;".
        /// </summary>
        public SourceDatabaseReader(
            string databasePath,
            string databasePassword)
        {
            // When a password is given, it passes through EncodePassword before it is appended,
            // and each key/value pair ends with a semicolon.
            _connectionString = "Data Source=" + databasePath + ";" +
                (string.IsNullOrEmpty(databasePassword) ? string.Empty : ("Password=" + databasePassword.EncodePassword() + ";"));
        }

        /// <summary>
        /// Returns null when the scalar is null; otherwise the JSON text is deserialized with the
        /// shared JsonSettings.Serializer, the same settings every JSON reader in this class uses.
        /// </summary>
        public SourceDatabaseSettings GetDatabaseSettings(
            CancellationToken cancellationToken)
        {
            using var rootOperation = ApplicationOperationMonitor.Instance.CreateRootOperation("SourceDatabaseReader.GetDatabaseSettings");
            using var connection = CreateOpenedConnection(cancellationToken);
            // Checked again after the open because opening can take time; a cancel that arrives
            // during the open then stops the call before any query runs.
            cancellationToken.ThrowIfCancellationRequested();

            const string sql = "SELECT Value FROM Settings WHERE SettingsID = N'DatabaseSettings'";

            var json = connection.ExecuteScalar<string>(sql);

            return json == null
                ? null
                : JsonConvert.DeserializeObject<SourceDatabaseSettings>(json, JsonSettings.Serializer);
        }

        /// <summary>
        /// An iterator: the connection and the root operation live for the whole enumeration, and
        /// are disposed only when the caller finishes the loop or disposes the enumerator.
        /// </summary>
        public IEnumerable<SourceTimeline> GetTimelines(
            CancellationToken cancellationToken)
        {
            using var rootOperation = ApplicationOperationMonitor.Instance.CreateRootOperation("SourceDatabaseReader.GetTimelines");
            using var connection = CreateOpenedConnection(cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            const string sql = @"
SELECT
      TimelineID
    , Key
    , Name
    , LastRefreshTime
    , DuplicateDetectionMinimalDuration
    , DuplicateDetectionMaximalDistanceFromStartTime
    , DuplicateDetectionMaximalDistanceFromEndTime
    , DuplicateDetectionMaximalGapDuration
    , BestPeriodDeterminationMinimalDuration
FROM Timelines";

            // Cancellation is checked before each row is turned into an object, so a cancelled
            // enumeration throws at the next row instead of reading to the end.
            foreach (var result in connection.ExecuteReader(sql))
            {
                cancellationToken.ThrowIfCancellationRequested();

                // Values are taken by position, so the casts must match the SELECT column order
                // exactly: positions 0, 3 and 7 are unboxed as int, the others as string. A boxed
                // value of another type makes the unbox throw InvalidCastException.
                yield return new SourceTimeline(
                    (int) result[0],
                    (string) result[1],
                    (string) result[2],
                    (int) result[3],
                    (string) result[4],
                    (string) result[5],
                    (string) result[6],
                    (int) result[7],
                    (string) result[8]);
            }
        }

        /// <summary>
        /// Returns every folder of one timeline. Each folder's Name column is parsed by
        /// FolderStructure_v4.ParsePath into its folder structure instead of being kept as text.
        /// </summary>
        public IEnumerable<SourceFolder> GetFolders(
            int timelineId,
            CancellationToken cancellationToken)
        {
            using var rootOperation = ApplicationOperationMonitor.Instance.CreateRootOperation("SourceDatabaseReader.GetFolders");
            using var connection = CreateOpenedConnection(cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            // The timeline id is written into the SQL as its decimal text, e.g. 12 gives "WHERE
            // TimelineId = 12"; the column name comes from the TimelineId property name of
            // SourceActivity.
            var sql = $@"
SELECT
      {nameof(SourceFolder.FolderId)}
    , {nameof(SourceFolder.Key)}
    , {nameof(SourceFolder.ParentFolderId)}
    , {nameof(SourceFolder.Name)}
FROM Folders
WHERE {nameof(SourceActivity.TimelineId)} = {timelineId}";

            foreach (var result in connection.ExecuteReader(sql))
            {
                cancellationToken.ThrowIfCancellationRequested();

                // ParentFolderId is unboxed as long? and then converted to int?, because a boxed
                // long cannot be unboxed straight to int; a null cell gives a null parent id,
                // which a root folder would have.
                yield return new SourceFolder(
                    folderId: (int) result[0],
                    key: (string) result[1],
                    parentFolderId: (int?) (long?) result[2],
                    folderStructure: FolderStructure_v4.ParsePath((string) result[3]));
            }
        }

        /// <summary>
        /// Same row mapping as the timeline overload, but the filter is a list of folder ids; ids
        /// that match no row are skipped, and duplicate ids still return each folder once.
        /// </summary>
        public IEnumerable<SourceFolder> GetFolders(
            int[] folderIds,
            CancellationToken cancellationToken)
        {
            using var rootOperation = ApplicationOperationMonitor.Instance.CreateRootOperation("SourceDatabaseReader.GetFolders");
            using var connection = CreateOpenedConnection(cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            // The ids are joined into the IN list, e.g. {3, 7} gives "IN (3, 7)"; an empty array
            // leaves "IN ()" with nothing inside.
            var sql = $@"
SELECT
      {nameof(SourceFolder.FolderId)}
    , {nameof(SourceFolder.Key)}
    , {nameof(SourceFolder.ParentFolderId)}
    , {nameof(SourceFolder.Name)}
FROM Folders
WHERE {nameof(SourceFolder.FolderId)} IN ({String.Join(", ", folderIds)})";

            foreach (var result in connection.ExecuteReader(sql))
            {
                cancellationToken.ThrowIfCancellationRequested();

                yield return new SourceFolder(
                    folderId: (int) result[0],
                    key: (string) result[1],
                    parentFolderId: (int?) (long?) result[2],
                    folderStructure: FolderStructure_v4.ParsePath((string) result[3]));
            }
        }

        /// <summary>
        /// Same mapping again, matched on folder keys; its monitor label is GetFoldersByKey, which
        /// tells it apart from the id overload that shares the GetFolders label.
        /// </summary>
        public IEnumerable<SourceFolder> GetFolders(
            string[] folderKeys,
            CancellationToken cancellationToken)
        {
            using var rootOperation = ApplicationOperationMonitor.Instance.CreateRootOperation("SourceDatabaseReader.GetFoldersByKey");
            using var connection = CreateOpenedConnection(cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            // Each key is wrapped in single quotes with any inner quote doubled, so O'Neil becomes
            // 'O''Neil'. A null key gives '' because the null-conditional Replace yields null and
            // interpolation writes nothing for it.
            var sql = $@"
SELECT
      {nameof(SourceFolder.FolderId)}
    , {nameof(SourceFolder.Key)}
    , {nameof(SourceFolder.ParentFolderId)}
    , {nameof(SourceFolder.Name)}
FROM Folders
WHERE {nameof(SourceFolder.Key)} IN ({String.Join(", ", folderKeys.Select(i => $"\'{i?.Replace("'", "''")}\'"))})";

            foreach (var result in connection.ExecuteReader(sql))
            {
                cancellationToken.ThrowIfCancellationRequested();

                yield return new SourceFolder(
                    folderId: (int) result[0],
                    key: (string) result[1],
                    parentFolderId: (int?) (long?) result[2],
                    folderStructure: FolderStructure_v4.ParsePath((string) result[3]));
            }
        }

        /// <summary>
        /// Reads the requested groups and, for each one, runs SqlGroupFolderId on the same
        /// connection to get its folder id, so n groups cost one list query plus n folder lookups.
        /// </summary>
        public IEnumerable<SourceGroup> GetGroups(
            int[] groupIds,
            CancellationToken cancellationToken)
        {
            using var rootOperation = ApplicationOperationMonitor.Instance.CreateRootOperation("SourceDatabaseReader.GetGroups");
            using var connection = CreateOpenedConnection(cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            var sql = $@"
SELECT
      {nameof(SourceGroup.GroupId)}
    , {nameof(SourceGroup.Key)}
    , {nameof(SourceGroup.Name)}
    , {nameof(SourceGroup.DoesAutomaticallyTransferInSync)}
    , {nameof(SourceGroup.DoesAutomaticallyTransferInSyncToEditor)}
    , {nameof(SourceGroup.AutomaticSyncType)}
    , {nameof(SourceGroup.Color)}
    , {nameof(SourceGroup.TagPrefix)}
    , {nameof(SourceGroup.CutOffLimit)}
    , {nameof(SourceGroup.CutOffShow)}
FROM {SourceGroup.TableName}
WHERE {SourceGroup.GroupId_ColumnName} IN ({String.Join(", ", groupIds)})";

            // The per-row cancellation check also runs before each follow-up folder query, so
            // cancelling stops the extra lookups as well.
            foreach (var result in connection.ExecuteReader(sql))
            {
                cancellationToken.ThrowIfCancellationRequested();

                // AutomaticSyncType, CutOffLimit and CutOffShow arrive as boxed long and are
                // unboxed as long before being narrowed to int. The folder id is passed as
                // ExecuteScalar<int?>, so a group whose lookup returns null keeps a null FolderId.
                yield return new SourceGroup(
                    groupId: (int) result[0],
                    key: (string) result[1],
                    name: (string) result[2],
                    doesAutomaticallyTransferInSync: (bool) result[3],
                    doesAutomaticallyTransferInSyncToEditor: (bool) result[4],
                    automaticSyncType: (int) (long) result[5],
                    color: (string) result[6],
                    tagPrefix: (string) result[7],
                    cutOffLimit: (int) (long) result[8],
                    cutOffShow: (int) (long) result[9],
                    folderId: connection.ExecuteScalar<int?>(SqlGroupFolderId, new KeyValuePair<string, object>("@groupId", result[0])));
            }
        }

        /// <summary>
        /// Same result shape and per-group folder lookup as the id overload, filtered on the key
        /// column named by SourceGroup.Key_ColumnName.
        /// </summary>
        public IEnumerable<SourceGroup> GetGroups(
            string[] groupKeys,
            CancellationToken cancellationToken)
        {
            using var rootOperation = ApplicationOperationMonitor.Instance.CreateRootOperation("SourceDatabaseReader.GetGroupsByKey");
            using var connection = CreateOpenedConnection(cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            // Keys are quoted the same way as in the folder-key overload: single quotes around
            // each key, inner quotes doubled, a null key becoming ''.
            var sql = $@"
SELECT
      {nameof(SourceGroup.GroupId)}
    , {nameof(SourceGroup.Key)}
    , {nameof(SourceGroup.Name)}
    , {nameof(SourceGroup.DoesAutomaticallyTransferInSync)}
    , {nameof(SourceGroup.DoesAutomaticallyTransferInSyncToEditor)}
    , {nameof(SourceGroup.AutomaticSyncType)}
    , {nameof(SourceGroup.Color)}
    , {nameof(SourceGroup.TagPrefix)}
    , {nameof(SourceGroup.CutOffLimit)}
    , {nameof(SourceGroup.CutOffShow)}
FROM {SourceGroup.TableName}
WHERE {SourceGroup.Key_ColumnName} IN ({String.Join(", ", groupKeys.Select(i => $"\'{i?.Replace("'", "''")}\'"))})";

            foreach (var result in connection.ExecuteReader(sql))
            {
                cancellationToken.ThrowIfCancellationRequested();

                yield return new SourceGroup(
                    groupId: (int) result[0],
                    key: (string) result[1],
                    name: (string) result[2],
                    doesAutomaticallyTransferInSync: (bool) result[3],
                    doesAutomaticallyTransferInSyncToEditor: (bool) result[4],
                    automaticSyncType: (int) (long) result[5],
                    color: (string) result[6],
                    tagPrefix: (string) result[7],
                    cutOffLimit: (int) (long) result[8],
                    cutOffShow: (int) (long) result[9],
                    folderId: connection.ExecuteScalar<int?>(SqlGroupFolderId, new KeyValuePair<string, object>("@groupId", result[0])));
            }
        }

        /// <summary>
        /// Works in two passes on one connection: first it loads every membership row of the
        /// requested lists into a dictionary, then it reads the lists themselves and attaches each
        /// list's ordered group ids.
        /// </summary>
        public IEnumerable<SourceGroupList> GetGroupLists(
            int[] groupListIds,
            CancellationToken cancellationToken)
        {
            using var rootOperation = ApplicationOperationMonitor.Instance.CreateRootOperation("SourceDatabaseReader.GetGroupLists");
            using var connection = CreateOpenedConnection(cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            // Membership rows link a list to a group together with the group's position in that
            // list; the same id list filters both this query and the list query below.
            var sqlGroupListGroups = $@"
SELECT
      GroupListID
    , GroupID
    , OrderInList
FROM GroupListGroups
WHERE GroupListID IN ({String.Join(", ", groupListIds)})";

            // ToDictionary runs the membership query to the end before any list is yielded. Rows
            // are grouped by list and sorted by OrderInList, e.g. rows (5, 12, 2) and (5, 9, 1)
            // give list 5 the ids [9, 12].
            var groupListGroupsData = connection
                .ExecuteReader(sqlGroupListGroups)
                .Select(i => new
                {
                    GroupListId = (int) i[0],
                    GroupId = (int) i[1],
                    OrderInList = (int) (long) i[2]
                })
                .GroupBy(i => i.GroupListId)
                .ToDictionary(
                    i => i.Key,
                    i => i.OrderBy(j => j.OrderInList)
                        .Select(j => j.GroupId)
                        .ToArray());

            // Checked between the two passes, so a cancel during the membership load stops before
            // the list query starts.
            cancellationToken.ThrowIfCancellationRequested();

            var sqlGroupLists = $@"
SELECT
      GroupListID
    , Key
    , Name
    , OrderInList
    , Color
    , IsSystem
FROM GroupLists
WHERE GroupListID IN ({String.Join(", ", groupListIds)})";

            // OrderInList on this table is unboxed as long and narrowed to int, as on the
            // membership rows.
            foreach (var result in connection.ExecuteReader(sqlGroupLists))
            {
                cancellationToken.ThrowIfCancellationRequested();

                var groupListId = (int) result[0];

                // A list with no membership rows is absent from the dictionary and gets an empty
                // array instead of null, so callers can always enumerate groupIds.
                yield return new SourceGroupList(
                    groupListId: groupListId,
                    key: (string) result[1],
                    name: (string) result[2],
                    orderInList: (int) (long) result[3],
                    color: (string) result[4],
                    isSystem: (bool) result[5],
                    groupIds: groupListGroupsData.TryGetValue(groupListId, out var groupIds) ? groupIds : new int[0]);
            }
        }

        /// <summary>
        /// Counts the activities of one timeline with a single scalar query; the id goes into the
        /// SQL as its decimal text, as in GetFolders.
        /// </summary>
        public int CountActivities(
            int timelineId,
            CancellationToken cancellationToken)
        {
            using var rootOperation = ApplicationOperationMonitor.Instance.CreateRootOperation("SourceDatabaseReader.CountActivities");
            using var connection = CreateOpenedConnection(cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            var sql = $@"SELECT COUNT(*) FROM Activities WHERE TimelineID = {timelineId}";

            return connection.ExecuteScalar<int>(sql);
        }

        /// <summary>
        /// Reads activities in two steps: the main query returns identity and source columns for
        /// the timeline, and for each row a second, parameterized query by ActivityId fetches the
        /// group, list, times, title and text.
        /// </summary>
        public IEnumerable<SourceActivity> GetActivities(
            int timelineId,
            CancellationToken cancellationToken)
        {
            using var connection = CreateOpenedConnection(cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            // String.Concat just joins the column list and the FROM/WHERE part into one query; the
            // three source columns are the Source property name with Type, Key and Info appended.
            var sql = String.Concat(
                $@"
SELECT
      {nameof(SourceActivity.ActivityId)}
    , {nameof(SourceActivity.Key)}
    , {nameof(SourceActivity.Type)}
    , {nameof(SourceActivity.ComponentCount)}
    , {nameof(SourceActivity.Source)}Type
    , {nameof(SourceActivity.Source)}Key
    , {nameof(SourceActivity.Source)}Info
    , {nameof(SourceActivity.TimelineId)}
    , {nameof(SourceActivity.Guid)}
",
                $@"FROM Activities
WHERE TimelineID = {timelineId}");

            // Run once per activity with @activityId bound to column 0 of the main row; it targets
            // one row by id.
            var sqlValues = $@"
SELECT
      {nameof(SourceActivity.GroupId)}
    , {nameof(SourceActivity.GroupListId)}
    , {nameof(SourceActivity.StartLocalTime)}
    , {nameof(SourceActivity.EndLocalTime)}
    , {nameof(SourceActivity.Title)}
    , {nameof(SourceActivity.TextData)}
FROM Activities
WHERE {nameof(SourceActivity.ActivityId)} = @activityId";

            // Unlike the other readers, this operation is created outside a using block because it
            // has to end early: it covers only the time until the first row arrives, not the
            // caller's whole enumeration.
            IDisposable operation = ApplicationOperationMonitor.Instance.CreateRootOperation("SourceDatabaseReader.GetActivities");
            try
            {
                foreach (var result in connection.ExecuteReader(sql))
                {
                    // Disposed on the first row and set to null, so later rows skip this and the
                    // finally block does not dispose it a second time.
                    operation?.Dispose();
                    operation = null;

                    cancellationToken.ThrowIfCancellationRequested();

                    // Single() throws if the id lookup returns no row or more than one row, so
                    // each main row must match exactly one Activities row by ActivityId.
                    var values = connection.ExecuteReader(sqlValues, new KeyValuePair<string, object>("@activityId", result[0])).Single();

                    // The type column is unboxed straight to SourceActivityType, which works when
                    // the cell is boxed as the enum's underlying type; the other positions follow
                    // the main SELECT order.
                    yield return new SourceActivity(
                        activityId: (int) result[0],
                        key: (string) result[1],
                        activityType: (SourceActivityType) result[2],
                        componentCount: (int) result[3],
                        source: new SourceActivitySource(
                            type: (string) result[4],
                            key: (string) result[5],
                            info: (string) result[6]),
                        timelineId: (int) result[7],
                        guid: (string) result[8])
                    {
                        // These come from the per-row query and are nullable casts, so an activity
                        // without group, list, times, title or text gets nulls there instead of
                        // failing.
                        GroupId = (int?) values[0],
                        GroupListId = (int?) values[1],
                        StartLocalTime = (DateTime?) values[2],
                        EndLocalTime = (DateTime?) values[3],
                        Title = (string) values[4],
                        TextData = (string) values[5]
                    };
                }
            }
            finally
            {
                // Covers the cases where the first row was never reached: no activities, an
                // exception, or the enumerator disposed before the first row; it then closes the
                // operation that the loop did not close.
                operation?.Dispose();
            }
        }

        /// <summary>
        /// Only opens and closes a connection. It returns normally when the open works; any error
        /// raised by Open, as for a password that does not open the file, reaches the caller
        /// unchanged.
        /// </summary>
        public void AssertPassword(CancellationToken cancellationToken)
        {
            using var connection = CreateOpenedConnection(cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();
        }

        /// <summary>
        /// Lists each group-statistics row by GroupId and ImportDateTime, then runs a follow-up
        /// query by that pair to get its GroupStatisticsId and Operator.
        /// </summary>
        public IEnumerable<SourceDbGroupStatistics> GetGroupStatistics(
            CancellationToken cancellationToken)
        {
            using var rootOperation = ApplicationOperationMonitor.Instance.CreateRootOperation("SourceDatabaseReader.GetGroupStatistics");
            using var connection = CreateOpenedConnection(cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            var sql = $@"
SELECT
    {nameof(SourceDbGroupStatistics.GroupId)}
    , {nameof(SourceDbGroupStatistics.ImportDateTime)}
FROM {SourceDbGroupStatistics.TableName}";

            // Matches on both GroupId and ImportDateTime, the pair read by the main query.
            var sqlValues = $@"
SELECT
    {nameof(SourceDbGroupStatistics.GroupStatisticsId)}
    , {nameof(SourceDbGroupStatistics.Operator)}
FROM {SourceDbGroupStatistics.TableName}
WHERE {nameof(SourceDbGroupStatistics.GroupId)} = @groupId AND {nameof(SourceDbGroupStatistics.ImportDateTime)} = @importDateTime";

            foreach (var result in connection.ExecuteReader(sql))
            {
                cancellationToken.ThrowIfCancellationRequested();

                // First() takes the first matching row, so when several rows share the same
                // GroupId and ImportDateTime, each of them gets that first row's id and operator.
                var values = connection.ExecuteReader(sqlValues,
                    new KeyValuePair<string, object>("@groupId", result[0]),
                    new KeyValuePair<string, object>("@importDateTime", result[1])).First();

                yield return new SourceDbGroupStatistics
                {
                    GroupId = (int) result[0],
                    ImportDateTime = (string) result[1],
                    GroupStatisticsId = (int) values[0],
                    Operator = (string) values[1]
                };
            }
        }

        /// <summary>
        /// Reads each top-statistics item and looks up its GroupId with a scalar query by ItemId on
        /// the same connection.
        /// </summary>
        public IEnumerable<SourceDbTopStatistics> GetTopStatistics(
            CancellationToken cancellationToken)
        {
            using var rootOperation = ApplicationOperationMonitor.Instance.CreateRootOperation("SourceDatabaseReader.GetTopStatistics");
            using var connection = CreateOpenedConnection(cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            var sql = $@"
SELECT
    {nameof(SourceDbTopStatistics.ItemId)}
    , {nameof(SourceDbTopStatistics.ItemType)}
    , {nameof(SourceDbTopStatistics.ImportDateTime)}
    , {nameof(SourceDbTopStatistics.ItemCount)}
FROM {SourceDbTopStatistics.TableName}";

            // Filters only on ItemId, so with several rows for one item the scalar gives the value
            // of the first row returned.
            var sqlGroupId = $@"
SELECT {nameof(SourceDbTopStatistics.GroupId)}
FROM {SourceDbTopStatistics.TableName}
WHERE {nameof(SourceDbTopStatistics.ItemId)} = @itemId";

            foreach (var result in connection.ExecuteReader(sql))
            {
                cancellationToken.ThrowIfCancellationRequested();

                // GroupId is read as int?, so a null from the scalar lookup leaves the item
                // without a group.
                yield return new SourceDbTopStatistics
                {
                    ItemId = (int) result[0],
                    ItemType = (string) result[1],
                    ImportDateTime = (string) result[2],
                    ItemCount = (int) result[3],
                    GroupId = connection.ExecuteScalar<int?>(sqlGroupId, new KeyValuePair<string, object>("@itemId", result[0]))
                };
            }
        }

        /// <summary>
        /// Reads the tree rows of group statistics, then fetches each row's GroupStatisticsId and
        /// FolderId with a follow-up query keyed on all four values read first.
        /// </summary>
        public IEnumerable<SourceDbGroupStatisticsGroup> GetGroupStatisticsGroup(
            CancellationToken cancellationToken)
        {
            using var rootOperation = ApplicationOperationMonitor.Instance.CreateRootOperation("SourceDatabaseReader.GetGroupStatisticsGroup");
            using var connection = CreateOpenedConnection(cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            var sql = $@"
SELECT
    {nameof(SourceDbGroupStatisticsGroup.ParentGroupId)}
    , {nameof(SourceDbGroupStatisticsGroup.GroupId)}
    , {nameof(SourceDbGroupStatisticsGroup.GroupIndex)}
    , {nameof(SourceDbGroupStatisticsGroup.ParentIndex)}
FROM {SourceDbGroupStatisticsGroup.TableName}";

            // GroupId can be null, and in SQL NULL = NULL is not true, so the extra IS NULL pair
            // is what lets a row with a null GroupId find itself; with only the equality test such
            // a row would match nothing and First() would throw.
            var sqlValues = $@"
SELECT
    {nameof(SourceDbGroupStatisticsGroup.GroupStatisticsId)}
    , {nameof(SourceDbGroupStatisticsGroup.FolderId)}
FROM {SourceDbGroupStatisticsGroup.TableName}
WHERE {nameof(SourceDbGroupStatisticsGroup.ParentGroupId)} = @parentGroupId
    AND ({nameof(SourceDbGroupStatisticsGroup.GroupId)} = @groupId OR {nameof(SourceDbGroupStatisticsGroup.GroupId)} IS NULL AND @groupId IS NULL)
    AND {nameof(SourceDbGroupStatisticsGroup.GroupIndex)} = @groupIndex AND {nameof(SourceDbGroupStatisticsGroup.ParentIndex)} = @parentIndex";

            foreach (var result in connection.ExecuteReader(sql))
            {
                cancellationToken.ThrowIfCancellationRequested();

                // All four values of the main row are passed back as parameters; First() needs at
                // least one match and takes the first if there are more.
                var values = connection.ExecuteReader(sqlValues,
                    new KeyValuePair<string, object>("@parentGroupId", result[0]),
                    new KeyValuePair<string, object>("@groupId", result[1]),
                    new KeyValuePair<string, object>("@groupIndex", result[2]),
                    new KeyValuePair<string, object>("@parentIndex", result[3])).First();

                yield return new SourceDbGroupStatisticsGroup
                {
                    ParentGroupId = (int) result[0],
                    GroupId = (int?) result[1],
                    GroupIndex = (int) result[2],
                    ParentIndex = (int) result[3],
                    GroupStatisticsId = (int) values[0],
                    FolderId = (int?) values[1]
                };
            }
        }
        
        /// <summary>
        /// Reads statistics rows in two steps: eleven columns from the main query, then six more
        /// from a follow-up query by Id.
        /// </summary>
        public IEnumerable<SourceDbStatistics> GetStatistics(
            CancellationToken cancellationToken)
        {
            using var rootOperation = ApplicationOperationMonitor.Instance.CreateRootOperation("SourceDatabaseReader.GetStatistics");
            using var connection = CreateOpenedConnection(cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            var sql = $@"
SELECT
    {nameof(SourceDbStatistics.Id)}
    , {nameof(SourceDbStatistics.ComputerName)}
    , {nameof(SourceDbStatistics.Memo)}
    , {nameof(SourceDbStatistics.FolderId)}
    , {nameof(SourceDbStatistics.FolderKey)}
    , {nameof(SourceDbStatistics.FolderStructurePath)}
    , {nameof(SourceDbStatistics.GroupId)}
    , {nameof(SourceDbStatistics.GroupImportDateTime)}
    , {nameof(SourceDbStatistics.StartTime)}
    , {nameof(SourceDbStatistics.EndTime)}
    , {nameof(SourceDbStatistics.Duration)}
FROM {SourceDbStatistics.TableName}";

            // Run once per statistics row with @id bound to column 0 of the main row.
            var sqlValues = $@"
SELECT
    {nameof(SourceDbStatistics.StatisticsGroupId)}
    , {nameof(SourceDbStatistics.TimelineId)}
    , {nameof(SourceDbStatistics.Name)}
    , {nameof(SourceDbStatistics.Position)}
    , {nameof(SourceDbStatistics.Interval)}
    , {nameof(SourceDbStatistics.Compact)}
FROM {SourceDbStatistics.TableName}
WHERE {nameof(SourceDbStatistics.Id)} = @id";

            foreach (var result in connection.ExecuteReader(sql))
            {
                cancellationToken.ThrowIfCancellationRequested();

                // Single() requires exactly one row per Id; no row or a duplicate Id throws and
                // ends the enumeration.
                var values = connection.ExecuteReader(sqlValues, new KeyValuePair<string, object>("@id", result[0])).Single();

                // Duration is unboxed as long, StartTime and EndTime as DateTime, and every other
                // number as int, so the cells must already hold those exact boxed types.
                yield return new SourceDbStatistics
                {
                    Id = (int) result[0],
                    ComputerName = (string) result[1],
                    Memo = (string) result[2],
                    FolderId = (int) result[3],
                    FolderKey = (string) result[4],
                    FolderStructurePath = (string) result[5],
                    GroupId = (int) result[6],
                    GroupImportDateTime = (string) result[7],
                    StartTime = (DateTime) result[8],
                    EndTime = (DateTime) result[9],
                    Duration = (long) result[10],
                    StatisticsGroupId = (int) values[0],
                    TimelineId = (int) values[1],
                    Name = (string) values[2],
                    Position = (int) values[3],
                    Interval = (string) values[4],
                    Compact = (bool) values[5]
                };
            }
        }

        /// <summary>
        /// Reads the statistics groups by the same two-step pattern, keyed on StatisticsId for the
        /// follow-up query.
        /// </summary>
        public IEnumerable<SourceDbStatisticsGroup> GetStatisticsGroups(
            CancellationToken cancellationToken)
        {
            using var rootOperation = ApplicationOperationMonitor.Instance.CreateRootOperation("SourceDatabaseReader.GetStatisticsGroups");
            using var connection = CreateOpenedConnection(cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            var sql = $@"
SELECT
    {nameof(SourceDbStatisticsGroup.StatisticsId)}
    , {nameof(SourceDbStatisticsGroup.ParentGroupId)}
    , {nameof(SourceDbStatisticsGroup.ParentGroupImportDateTime)}
    , {nameof(SourceDbStatisticsGroup.GroupId)}
    , {nameof(SourceDbStatisticsGroup.GroupImportDateTime)}
    , {nameof(SourceDbStatisticsGroup.GroupIndex)}
    , {nameof(SourceDbStatisticsGroup.ParentIndex)}
    , {nameof(SourceDbStatisticsGroup.FolderId)}
FROM {SourceDbStatisticsGroup.TableName}";

            // Fetches the name, import dates, count and compact flag of one statistics group.
            var sqlValues = $@"
SELECT
    {nameof(SourceDbStatisticsGroup.Name)}
    , {nameof(SourceDbStatisticsGroup.FirstImportedDate)}
    , {nameof(SourceDbStatisticsGroup.LastImportedDate)}
    , {nameof(SourceDbStatisticsGroup.ImportedStatisticsCount)}
    , {nameof(SourceDbStatisticsGroup.Compact)}
FROM {SourceDbStatisticsGroup.TableName}
WHERE {nameof(SourceDbStatisticsGroup.StatisticsId)} = @statisticsId";

            foreach (var result in connection.ExecuteReader(sql))
            {
                cancellationToken.ThrowIfCancellationRequested();

                // First() needs at least one row for the id and takes the first one when there are
                // several.
                var values = connection.ExecuteReader(sqlValues, new KeyValuePair<string, object>("@statisticsId", result[0])).First();

                // ImportedStatisticsCount and Compact are nullable ints, so a null in either cell
                // is kept; the import dates are unboxed as plain int.
                yield return new SourceDbStatisticsGroup
                {
                    StatisticsId = (int) result[0],
                    ParentGroupId = (int) result[1],
                    ParentGroupImportDateTime = (string) result[2],
                    GroupId = (int) result[3],
                    GroupImportDateTime = (string) result[4],
                    GroupIndex = (int) result[5],
                    ParentIndex = (int) result[6],
                    FolderId = (int) result[7],
                    Name = (string) values[0],
                    FirstImportedDate = (int) values[1],
                    LastImportedDate = (int) values[2],
                    ImportedStatisticsCount = (int?) values[3],
                    Compact = (int?) values[4]
                };
            }
        }
        
        /// <summary>
        /// Each TimeSheets row holds a whole timesheet as JSON in its Document column; the token is
        /// checked only before the query, not for each row.
        /// </summary>
        public IEnumerable<SourceTimeSheet> GetTimesheets(
            CancellationToken cancellationToken)
        {
            using var rootOperation = ApplicationOperationMonitor.Instance.CreateRootOperation("SourceDatabaseReader.GetTimesheets");
            using var connection = CreateOpenedConnection(cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            var sql = $@"
SELECT
    Document
FROM TimeSheets";

            // A row whose document text is null is passed to DeserializeObject as it is; what is
            // yielded then depends on that call.
            foreach (var result in connection.ExecuteReader(sql))
            {
                yield return JsonConvert.DeserializeObject<SourceTimeSheet>((string) result[0], JsonSettings.Serializer);
            }
        }
        
        /// <summary>
        /// Same pattern as GetTimesheets: one JSON document per TagShortcuts row, no per-row
        /// cancellation check.
        /// </summary>
        public IEnumerable<SourceTagShortcut> GetTagShortcuts(
            CancellationToken cancellationToken)
        {
            using var rootOperation = ApplicationOperationMonitor.Instance.CreateRootOperation("SourceDatabaseReader.GetTagShortcuts");
            using var connection = CreateOpenedConnection(cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            var sql = $@"
SELECT
    Document
FROM TagShortcuts";

            foreach (var result in connection.ExecuteReader(sql))
            {
                yield return JsonConvert.DeserializeObject<SourceTagShortcut>((string) result[0], JsonSettings.Serializer);
            }
        }
        
        /// <summary>
        /// The pinned-tags setting is stored as a document wrapping the array, so the array is
        /// unwrapped from PinnedTags; a null setting value returns null, not an empty array.
        /// </summary>
        public SourcePinnedTag[] GetPinnedTags(
            CancellationToken cancellationToken)
        {
            using var rootOperation = ApplicationOperationMonitor.Instance.CreateRootOperation("SourceDatabaseReader.GetPinnedTags");
            using var connection = CreateOpenedConnection(cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            const string sql = @"
SELECT
    Value
FROM Settings
WHERE SettingsID = 'PinnedTagsDocument'";

            var pinnedTagsJson = connection.ExecuteScalar<string>(sql);

            return pinnedTagsJson == null
                ? null
                : JsonConvert.DeserializeObject<SourcePinnedTagsDocument>(pinnedTagsJson, JsonSettings.Serializer).PinnedTags;
        }
        
        /// <summary>
        /// Reads the Settings row with id LastActiveTagController and deserializes it whole; a null
        /// value gives null.
        /// </summary>
        public SourceLastActiveTagController GetLastActiveTagController(
            CancellationToken cancellationToken)
        {
            using var rootOperation = ApplicationOperationMonitor.Instance.CreateRootOperation("SourceDatabaseReader.GetLastActiveTagController");
            using var connection = CreateOpenedConnection(cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            const string sql = @"
SELECT
    Value
FROM Settings
WHERE SettingsID = 'LastActiveTagController'";

            var json = connection.ExecuteScalar<string>(sql);

            return json == null
                ? null
                : JsonConvert.DeserializeObject<SourceLastActiveTagController>(json, JsonSettings.Serializer);
        }
        
        /// <summary>
        /// Reads the Settings row with id LastStopwatchTag; the same null rule as the other
        /// single-setting readers applies.
        /// </summary>
        public SourceLastStopwatchTag GetLastStopwatchTag(
            CancellationToken cancellationToken)
        {
            using var rootOperation = ApplicationOperationMonitor.Instance.CreateRootOperation("SourceDatabaseReader.GetLastStopwatchTag");
            using var connection = CreateOpenedConnection(cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            const string sql = @"
SELECT
    Value
FROM Settings
WHERE SettingsID = 'LastStopwatchTag'";

            var json = connection.ExecuteScalar<string>(sql);

            return json == null
                ? null
                : JsonConvert.DeserializeObject<SourceLastStopwatchTag>(json, JsonSettings.Serializer);
        }
        
        /// <summary>
        /// The settings id read here is LastTimerDurationsNew, which differs from the method's
        /// name; the whole value is deserialized into SourceLastTimerDurations.
        /// </summary>
        public SourceLastTimerDurations GetLastTimerDurations(
            CancellationToken cancellationToken)
        {
            using var rootOperation = ApplicationOperationMonitor.Instance.CreateRootOperation("SourceDatabaseReader.GetLastTimerDurations");
            using var connection = CreateOpenedConnection(cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            const string sql = @"
SELECT
    Value
FROM Settings
WHERE SettingsID = 'LastTimerDurationsNew'";

            var json = connection.ExecuteScalar<string>(sql);

            return json == null
                ? null
                : JsonConvert.DeserializeObject<SourceLastTimerDurations>(json, JsonSettings.Serializer);
        }
        
        /// <summary>
        /// The settings id read here is LastPomodoroStatus; its JSON is deserialized into
        /// SourceLastPomodoroTag, and a null value gives null.
        /// </summary>
        public SourceLastPomodoroTag GetLastPomodoroTag(
            CancellationToken cancellationToken)
        {
            using var rootOperation = ApplicationOperationMonitor.Instance.CreateRootOperation("SourceDatabaseReader.GetLastPomodoroTag");
            using var connection = CreateOpenedConnection(cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            const string sql = @"
SELECT
    Value
FROM Settings
WHERE SettingsID = 'LastPomodoroStatus'";

            var json = connection.ExecuteScalar<string>(sql);

            return json == null
                ? null
                : JsonConvert.DeserializeObject<SourceLastPomodoroTag>(json, JsonSettings.Serializer);
        }
        
        /// <summary>
        /// Reads the Settings row with id RecentSearches and deserializes it; a null value gives
        /// null.
        /// </summary>
        public SourceRecentSearches GetRecentSearches(
            CancellationToken cancellationToken)
        {
            using var rootOperation = ApplicationOperationMonitor.Instance.CreateRootOperation("SourceDatabaseReader.GetRecentSearches");
            using var connection = CreateOpenedConnection(cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            const string sql = @"
SELECT
    Value
FROM Settings
WHERE SettingsID = 'RecentSearches'";

            var json = connection.ExecuteScalar<string>(sql);

            return json == null
                ? null
                : JsonConvert.DeserializeObject<SourceRecentSearches>(json, JsonSettings.Serializer);
        }
        
        /// <summary>
        /// Reads the Settings row with id QuickBooksExportSettings and deserializes it; a null
        /// value gives null.
        /// </summary>
        public SourceQuickBooksExportSettings GetQuickBooksExportSettings(
            CancellationToken cancellationToken)
        {
            using var rootOperation = ApplicationOperationMonitor.Instance.CreateRootOperation("SourceDatabaseReader.GetQuickBooksExportSettings");
            using var connection = CreateOpenedConnection(cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            const string sql = @"
SELECT
    Value
FROM Settings
WHERE SettingsID = 'QuickBooksExportSettings'";

            var json = connection.ExecuteScalar<string>(sql);

            return json == null
                ? null
                : JsonConvert.DeserializeObject<SourceQuickBooksExportSettings>(json, JsonSettings.Serializer);
        }
        
        /// <summary>
        /// Each TagSourceInstances row carries a JSON document plus its instance guid in a separate
        /// column.
        /// </summary>
        public IEnumerable<SourceTagSourceInstanceDocument> GetTagSourceInstanceDocuments(
            CancellationToken cancellationToken)
        {
            using var rootOperation = ApplicationOperationMonitor.Instance.CreateRootOperation("SourceDatabaseReader.GetTagSourceInstanceDocuments");
            using var connection = CreateOpenedConnection(cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            const string sql = @"
SELECT
    Document
    , TagSourceInstanceGuid
FROM TagSourceInstances";

            foreach (var result in connection.ExecuteReader(sql))
            {
                // The guid column is assigned to the deserialized document's Guid through Set
                // after deserializing, so the column value is what the Guid property ends up with.
                yield return JsonConvert
                    .DeserializeObject<SourceTagSourceInstanceDocument>((string) result[0], JsonSettings.Serializer)
                    .Set(i => i.Guid = (string) result[1]);
            }
        }
        
        /// <summary>
        /// Same shape as GetTagSourceInstanceDocuments, read from TagSourceInstanceCaches, with the
        /// guid column copied onto each cache document.
        /// </summary>
        public IEnumerable<SourceTagSourceInstanceCacheDocument> GetTagSourceInstanceCacheDocuments(
            CancellationToken cancellationToken)
        {
            using var rootOperation = ApplicationOperationMonitor.Instance.CreateRootOperation("SourceDatabaseReader.GetTagSourceInstanceCacheDocuments");
            using var connection = CreateOpenedConnection(cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            const string sql = @"
SELECT
    Document
    , TagSourceInstanceGuid
FROM TagSourceInstanceCaches";

            foreach (var result in connection.ExecuteReader(sql))
            {
                yield return JsonConvert
                    .DeserializeObject<SourceTagSourceInstanceCacheDocument>((string)result[0], JsonSettings.Serializer)
                    .Set(i => i.Guid = (string) result[1]);
            }
        }
        
        /// <summary>
        /// Maps Servers rows to SourceServer objects with no JSON involved; the token is checked
        /// only before the query.
        /// </summary>
        public IEnumerable<SourceServer> GetServers(
            CancellationToken cancellationToken)
        {
            using var rootOperation = ApplicationOperationMonitor.Instance.CreateRootOperation("SourceDatabaseReader.GetServers");
            using var connection = CreateOpenedConnection(cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            const string sql = @"
SELECT
      [ServerID]
    , [Integer]
    , [String]
    , [Version]
    , [AccessToken]
    , [LastServerSyncType]
FROM [Servers]";

            foreach (var result in connection.ExecuteReader(sql))
            {
                // Columns map by position: Integer becomes IntegrationId and String becomes Url,
                // and LastServerSyncType is unboxed as int, then cast to ApproveServerTagsType.
                yield return new SourceServer
                {
                    ServerId = (int) result[0],
                    IntegrationId = (string) result[1],
                    Url = (string) result[2],
                    Version = (string) result[3],
                    AccessToken = (string) result[4],
                    LastServerSyncType = (ApproveServerTagsType) (int) result[5]
                };
            }
        }
        
        /// <summary>
        /// Reads only ServerObjects rows whose Type is Server; other object types in that table are
        /// skipped.
        /// </summary>
        public IEnumerable<SourceServerDocument> GetServerDocuments(
            CancellationToken cancellationToken)
        {
            using var rootOperation = ApplicationOperationMonitor.Instance.CreateRootOperation("SourceDatabaseReader.GetServerDocuments");
            using var connection = CreateOpenedConnection(cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            const string sql = @"
SELECT
      [Document]
      , [ServerObjectID]
FROM [ServerObjects]
WHERE [Type] = N'Server'";

            foreach (var result in connection.ExecuteReader(sql))
            {
                // ServerObjectID is unboxed as int and stored as the document's ServerId, linking
                // each document to its server row.
                yield return JsonConvert
                    .DeserializeObject<SourceServerDocument>((string) result[0], JsonSettings.Serializer)
                    .Set(i => i.ServerId = (int) result[1]);
            }
        }

        /// <summary>
        /// Maps each TimelineShares row to one SourceTimelineShare; ServerID and TimelineKey tie
        /// the share to a server and a timeline.
        /// </summary>
        public IEnumerable<SourceTimelineShare> GetTimelineShares(
            CancellationToken cancellationToken)
        {
            using var rootOperation = ApplicationOperationMonitor.Instance.CreateRootOperation("SourceDatabaseReader.GetServerDocuments");
            using var connection = CreateOpenedConnection(cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            const string sql = @"
SELECT
      [TimelineShareID]
    , [ServerID]
    , [TimelineKey]
    , [UserID]
    , [UserName]
    , [UserEmail]
FROM [TimelineShares]";

            foreach (var result in connection.ExecuteReader(sql))
            {
                yield return new SourceTimelineShare
                {
                    TimelineShareId = (int) result[0],
                    ServerId = (int) result[1],
                    TimelineKey = (string) result[2],
                    UserId = (string) result[3],
                    UserName = (string) result[4],
                    UserEmail = (string) result[5]
                };
            }
        }

        /// <summary>
        /// Reads only TimelineObjects rows of type FreshBooksDailyTimeEntryPerProject; the object
        /// key and export application id come from their own columns, not from the JSON.
        /// </summary>
        public IEnumerable<SourceFreshBooksDailyTimeEntryPerProjectDocument> GetFreshBooksDailyTimeEntryPerProjectDocuments(
            CancellationToken cancellationToken)
        {
            using var rootOperation = ApplicationOperationMonitor.Instance.CreateRootOperation("SourceDatabaseReader.GetFreshBooksDailyTimeEntryPerProjectDocuments");
            using var connection = CreateOpenedConnection(cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            const string sql = @"
SELECT
    Document
    , TimelineObjectKey
    , ExportApplicationId
FROM [TimelineObjects] 
WHERE [Type] = 'FreshBooksDailyTimeEntryPerProject'
";

            foreach (var result in connection.ExecuteReader(sql))
            {
                // Both column values are set in one Set block after the document is deserialized.
                yield return JsonConvert.DeserializeObject<SourceFreshBooksDailyTimeEntryPerProjectDocument>((string) result[0], JsonSettings.Serializer)
                    .Set(i =>
                    {
                        i.TimelineObjectKey = (string) result[1];
                        i.ExportApplicationId = (string) result[2];
                    });
            }
        }

        /// <summary>
        /// Reads the value of one named row from the dbo.sequence table as a nullable int.
        /// </summary>
        public int? GetSequenceValue(
            string sequenceName,
            CancellationToken cancellationToken)
        {
            using var rootOperation = ApplicationOperationMonitor.Instance.CreateRootOperation($"SourceDatabaseReader.GetSequenceValue(\"{sequenceName}\")");
            using var connection = CreateOpenedConnection(cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            const string sql = @"
SELECT [value]
FROM [dbo].[sequence]
WHERE [name] = @name";

            // The sequence name reaches the SQL only as the @name parameter; it also appears in
            // the monitor label.
            return connection.ExecuteScalar<int?>(sql, new KeyValuePair<string, object>("@name", sequenceName));
        }

        /// <summary>
        /// Reads one setting by id and parses its text as an int; a setting that is missing or
        /// cannot be parsed comes back as null rather than an error.
        /// </summary>
        public int? ReadIntSetting(
            string settingsId,
            CancellationToken cancellationToken)
        {
            using var rootOperation = ApplicationOperationMonitor.Instance.CreateRootOperation($"SourceDatabaseReader.ReadIntSetting(\"{settingsId}\")");
            using var connection = CreateOpenedConnection(cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            const string sql = "SELECT Value FROM Settings WHERE SettingsID = @settingsId";

            var value = connection.ExecuteScalar<string>(sql, new KeyValuePair<string, object>("@settingsId", settingsId));

            // int.TryParse turns null, empty, non-numeric and out-of-range text into null: "42"
            // gives 42, " -7 " gives -7, "4.5" gives null, and "3000000000" overflows to null.
            return int.TryParse(value, out var result) ? result : (int?) null;
        }

        /// <summary>
        /// Returns an already opened connection that the caller owns and must dispose; every reader
        /// does this through its own using declaration.
        /// </summary>
        SqlCeConnection CreateOpenedConnection(CancellationToken ct)
        {
            using var operation = ApplicationOperationMonitor.Instance.CreateRootOperation("SourceDatabaseReader.CreateOpenedConnection");
            // Checked before anything is built, so a cancelled call never creates a connection.
            ct.ThrowIfCancellationRequested();
            var connection = new SqlCeConnection(_connectionString);
            // If Open throws, the half-built connection is disposed here and the original
            // exception is rethrown with its stack trace, so no unopened connection is left
            // behind.
            try
            {
                connection.Open();
            }
            catch
            {
                connection.Dispose();
                throw;
            }
            // From here on, disposing the connection is the caller's job; this method keeps no
            // reference to it.
            return connection;
        }
    }
}
