/*
 * Loads and refreshes day-view data for timelines kept in SQL Server Compact database files. Both
 * public methods parse each timeline's source address into a database and a timeline id, then
 * start one background task per database. Each task opens a connection, runs the queries and
 * reports through the caller's callback. The first load reads activities in a date range plus
 * folders; the update path reads entities changed or deleted after the oldest timestamp the caller
 * holds. Folder, group and group-list dictionaries are created per task, so tasks share no state.
 */
using ClientPlugins.Timelines.CyveTorDatabase.DBQueries;
using Oblatix.CyveTor.Client.Views.DayView;
using Oblatix.CyveTor.Common.Servers.Repositories;
using Oblatix.CyveTor.Plugins;
using Oblatix.CyveTor.Plugins.Activities;
using Oblatix.CyveTor.Plugins.Folders;
using Oblatix.CyveTor.Plugins.GroupLists;
using Oblatix.CyveTor.Plugins.Groups;
using Oblatix.CyveTor.Plugins.Timelines;
using Oblatix.CyveTor.Shared;
using Oblatix.CyveTor.Shared.AppSettings;
using Oblatix.CyveTor.Shared.DayStartShift;
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Linq;
using System.Threading.Tasks;
namespace ClientPlugins.Timelines.CyveTorDatabase
{
    /// <summary>
    /// Serves both the initial load and incremental updates. Callbacks run on thread-pool threads,
    /// once per database, so a caller whose timelines span two databases is called twice, each time
    /// with only that database's timelines.
    /// </summary>
    public class CyveTorDatabaseDayViewLoader : IDayViewLoader, IDayViewUpdater
    {
        private readonly CyveTorDatabaseReader _databaseReader;
        /// <summary>
        /// Used only as the second argument to CyveTorDatabaseTimelineInfo.Parse when resolving
        /// source addresses.
        /// </summary>
        private readonly IPE _ipe;
        /// <summary>
        /// Read per task through GetSnapshot, so a changed day start shift takes effect on the next
        /// load.
        /// </summary>
        private readonly GlobalAppSettings _globalAppSettings;
        public CyveTorDatabaseDayViewLoader(CyveTorDatabaseReader databaseReader, IPE ipe, GlobalAppSettings globalAppSettings)
        {
            _databaseReader = databaseReader;
            _ipe = ipe;
            _globalAppSettings = globalAppSettings;
        }
        /// <summary>
        /// The timestamp values in the dictionary are ignored here; only the keys are used. An
        /// empty dictionary starts no task and never calls onLoadComplete.
        /// </summary>
        public void BeginLoad(Dictionary<Timeline, object> timelinesWithTimestamps, DateTime fromLocalTime, DateTime toLocalTime, Action<Dictionary<Timeline, DayViewLoadResult>
, Exception> onLoadComplete)
        {
            foreach (var kv in GroupTimelinesByDatabase(timelinesWithTimestamps.Keys))
            {
                var databaseInfo = kv.Key;
                // Reorders each pair to (database timeline id, Timeline) so the id can be grouped
                // on.
                var databaseTimelines = new HashSet<Tuple<int, Timeline>>(kv.Value.Select(t => new Tuple<int, Timeline>(t.Item2, t.Item1)));
                // Keeps one representative Timeline per database id. For example, with A and B
                // both at id 5 and C at id 7, this gives {5: A, 7: C}, so the queries use ids 5
                // and 7 once each.
                var databaseDistinctTimelinesDictionary = databaseTimelines.GroupBy(t => t.Item1).Select(t => t.First()).ToDictionary(t => t.Item1, t => t.Item2);
                // The loop variables are copied into per-iteration locals above, so each task
                // captures its own database and timelines.
                Task.Factory.StartNew(() =>
                {
                    var folders = new Dictionary<int, Folder>();
                    var groups = new Dictionary<int, Group>();
                    var groupLists = new Dictionary<int, GroupList>();
                    Dictionary<Timeline, DayViewLoadResult> results;
                    Exception exception = null;
                    try
                    {
                        using (SqlCeConnection connection = _databaseReader.OpenConnection(databaseInfo.Path, databaseInfo.Password))
                        {
                            // Read before the queries and returned with every result, so the
                            // caller can later ask for changes made after this point.
                            int timestamp = _databaseReader.GetTimestamp(connection);
                            TimeSpan dayStartShift = _globalAppSettings.GetSnapshot().GetDayStartShiftAsTimeSpan();
                            // The requested range is widened to whole days, taking the configured
                            // day start shift into account.
                            var query = new DbActivityQuery().WithTimelineIds(databaseDistinctTimelinesDictionary.Keys.Distinct().ToArray()).WithFromDate(fromLocalTime.AsStartDate(dayStartShift)).WithToDate(toLocalTime.AsEndDate(dayStartShift));
                            // Activities are keyed by their Timeline's TimelineId, the same key
                            // the result lookup below uses.
                            var activities = _databaseReader.GetActivities(connection, query, databaseDistinctTimelinesDictionary, folders, groups, groupLists).GroupBy(a => a.Timeline.TimelineId).ToDictionary(g => g.Key, g => g.ToArray());
                            var foldersQuery = new DbFolderQuery().WithTimelineIds(query.TimelineIds);
                            var databaseFolders = _databaseReader.GetFolders(connection, foldersQuery, databaseDistinctTimelinesDictionary).GroupBy(f => f.Timeline.TimelineId).ToDictionary(g => g.Key, g => g.ToArray());
                            // Builds one result per caller Timeline, not per database id. In the
                            // example above, A and B both receive the arrays found for A's
                            // TimelineId. An id with no rows gets empty arrays.
                            results = databaseTimelines.ToDictionary(t => t.Item2, t =>
                            {
                                int timelineId = databaseDistinctTimelinesDictionary.Single(x => x.Key == t.Item1).Value.TimelineId;
                                return new DayViewLoadResult(activities.ContainsKey(timelineId) ? activities[timelineId] : new Activity[0], databaseFolders.ContainsKey(timelineId) ? databaseFolders[timelineId] : new Folder[0], timestamp);
                            });
                            connection.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        // On any failure, every timeline of this database still gets an entry,
                        // holding a default result, so the caller can tell which timelines the
                        // exception affects.
                        results = databaseTimelines.Select(t => t.Item2).ToDictionary(t => t, t => default(DayViewLoadResult));
                        exception = ex;
                    }
                    onLoadComplete(results, exception);
                });
            }
        }
        /// <summary>
        /// Same per-database fan-out as BeginLoad, but here each timeline's dictionary value is
        /// used as its last known timestamp.
        /// </summary>
        public void BeginGetUpdates(Dictionary<Timeline, object> timelinesWithTimestamps, DateTime fromLocalTime, DateTime toLocalTime, Action<Dictionary<Timeline, DayViewUpdateResult>
, Exception> onGetUpdatesComplete, Action<Dictionary<Timeline, DayViewLoadResult>
, Exception> onLoadComplete)
        {
            foreach (var kv in GroupTimelinesByDatabase(timelinesWithTimestamps.Keys))
            {
                var databaseInfo = kv.Key;
                var databaseTimelines = new HashSet<Tuple<int, Timeline>>(kv.Value.Select(t => new Tuple<int, Timeline>(t.Item2, t.Item1)));
                var databaseDistinctTimelinesDictionary = databaseTimelines.GroupBy(t => t.Item1).Select(t => t.First()).ToDictionary(t => t.Item1, t => t.Item2);
                Task.Factory.StartNew(() =>
                {
                    var folders = new Dictionary<int, Folder>();
                    var groups = new Dictionary<int, Group>();
                    var groupLists = new Dictionary<int, GroupList>();
                    try
                    {
                        using (SqlCeConnection connection = _databaseReader.OpenConnection(databaseInfo.Path, databaseInfo.Password))
                        {
                            int currentTimestamp = _databaseReader.GetTimestamp(connection);
                            var timelineIds = databaseDistinctTimelinesDictionary.Keys.ToArray();
                            // Unboxes each representative timeline's timestamp and takes the
                            // smallest. With A at 120 and C at 95, every query below uses 95, so A
                            // may get back changes made between 95 and 120. Null values are
                            // skipped by Min.
                            var timestamp = databaseDistinctTimelinesDictionary.Values.Min(t => (int?)timelinesWithTimestamps[t]);
                            var deletedEntitiesQuery = new DbDeletedEntityQuery().WithTimelineIds(timelineIds).WithDeletedAfterTimestamp(timestamp);
                            var deletedEntities = _databaseReader.GetDeletedEntities(connection, deletedEntitiesQuery, databaseDistinctTimelinesDictionary);
                            // The deleted entities are read once and then split by type, each
                            // turned into per-timeline arrays of string ids.
                            var deletedActivityIds = GroupDeletedEntitesByTimeline(deletedEntities.Where(de => de.EntityType == EntityTypes.Activity));
                            var deletedGroupIds = GroupDeletedEntitesByTimeline(deletedEntities.Where(de => de.EntityType == EntityTypes.Group));
                            var deletedGroupListIds = GroupDeletedEntitesByTimeline(deletedEntities.Where(de => de.EntityType == EntityTypes.GroupList));
                            var deletedFolderIds = GroupDeletedEntitesByTimeline(deletedEntities.Where(de => de.EntityType == EntityTypes.Folder));
                            var foldersQuery = new DbFolderQuery().WithTimelineIds(timelineIds).WithUpdatedAfterTimestamp(timestamp);
                            var updatedFolders = GroupEntitiesByTimeline(_databaseReader.GetFolders(connection, foldersQuery, databaseDistinctTimelinesDictionary));
                            // Updated folders go into the shared dictionary before groups are
                            // read, because the group query receives it. The group, group-list and
                            // activity steps follow the same order, each handing the reader
                            // everything read before it, so reordering these steps would withhold
                            // entities the later queries are given.
                            folders.AddRange(updatedFolders.SelectMany(kv => kv.Value).Select(f => new KeyValuePair<int, Folder>(f.FolderId, f)));
                            var groupsQuery = new DbGroupQuery().WithTimelineIds(timelineIds).WithUpdatedAfterTimestamp(timestamp);
                            var updatedGroups = GroupEntitiesByTimeline(_databaseReader.GetGroups(connection, groupsQuery, databaseDistinctTimelinesDictionary, folders));
                            groups.AddRange(updatedGroups.SelectMany(kv => kv.Value).Select(g => new KeyValuePair<int, Group>(g.GroupId, g)));
                            var groupListsQuery = new DbGroupListQuery().WithTimelineIds(timelineIds).WithUpdatedAfterTimestamp(timestamp);
                            var updatedGroupLists = GroupEntitiesByTimeline(_databaseReader.GetGroupLists(connection, groupListsQuery, databaseDistinctTimelinesDictionary, folders, groups));
                            groupLists.AddRange(updatedGroupLists.SelectMany(kv => kv.Value).Select(gl => new KeyValuePair<int, GroupList>(gl.GroupListId, gl)));
                            var query = new DbActivityQuery().WithTimelineIds(timelineIds).WithUpdatedAfterTimestamp(timestamp);
                            var updatedActivities = GroupEntitiesByTimeline(_databaseReader.GetActivities(connection, query, databaseDistinctTimelinesDictionary, folders, groups, groupLists));
                            // The connection is closed before the callback runs, so a slow
                            // callback does not hold the database open.
                            connection.Close();
                            // Every category falls back to an empty array, so the caller never
                            // needs to check for a missing entry. currentTimestamp, read before
                            // the queries, becomes the next baseline.
                            onGetUpdatesComplete(databaseTimelines.ToDictionary(t => t.Item2, t =>
                            {
                                int timelineId = databaseDistinctTimelinesDictionary.Single(x => x.Key == t.Item1).Value.TimelineId;
                                return new DayViewUpdateResult(updatedActivities.ContainsKey(timelineId) ? updatedActivities[timelineId] : new Activity[0]
, deletedActivityIds.ContainsKey(timelineId) ? deletedActivityIds[timelineId] : new string[0]
, updatedGroups.ContainsKey(timelineId) ? updatedGroups[timelineId] : new Group[0]
, deletedGroupIds.ContainsKey(timelineId) ? deletedGroupIds[timelineId] : new string[0]
, updatedGroupLists.ContainsKey(timelineId) ? updatedGroupLists[timelineId] : new GroupList[0]
, deletedGroupListIds.ContainsKey(timelineId) ? deletedGroupListIds[timelineId] : new string[0]
, updatedFolders.ContainsKey(timelineId) ? updatedFolders[timelineId] : new Folder[0]
, deletedFolderIds.ContainsKey(timelineId) ? deletedFolderIds[timelineId] : new string[0]
, currentTimestamp);
                            })
, null);
                        }
                    }
                    catch (Exception exception)
                    {
                        // As in BeginLoad, every timeline of the failed database is reported with
                        // a default result plus the exception.
                        onGetUpdatesComplete(databaseTimelines.Select(t => t.Item2).ToDictionary(t => t, t => default(DayViewUpdateResult)), exception);
                    }
                });
            }
        }
        /// <summary>
        /// Groups timelines by CyveTorDatabaseInfo, relying on that type's equality, so timelines
        /// whose source addresses name the same database share one connection. Each pair holds the
        /// Timeline and its id inside that database.
        /// </summary>
        private Dictionary<CyveTorDatabaseInfo, Tuple<Timeline, int>[]> GroupTimelinesByDatabase(IEnumerable<Timeline> timelines)
        {
            return timelines.Select(t => new
            {
                Timeline = t,
                Info = CyveTorDatabaseTimelineInfo.Parse(t.SourceAddress, _ipe)
            }).GroupBy(x => x.Info.Database).ToDictionary(g => g.Key, g => g.Select(t => Tuple.Create(t.Timeline, t.Info.TimelineId)).ToArray());
        }
        /// <summary>
        /// Keys on each deleted entity's own TimelineId and converts the entity ids to strings, the
        /// form DayViewUpdateResult takes.
        /// </summary>
        private static Dictionary<int, string[]> GroupDeletedEntitesByTimeline(IEnumerable<DeletedEntity> deletedEntities)
        {
            return deletedEntities.GroupBy(de => de.TimelineId).ToDictionary(g => g.Key, g => g.Select(de => de.EntityId.ToString()).ToArray());
        }
        /// <summary>
        /// Keys entities by their Timeline's TimelineId, matching the lookups made when results are
        /// built.
        /// </summary>
        private static Dictionary<int, TEntity[]> GroupEntitiesByTimeline<TEntity>(IEnumerable<TEntity> entities) where TEntity : TimelineEntity
        {
            return entities.GroupBy(a => a.Timeline.TimelineId).ToDictionary(g => g.Key, g => g.ToArray());
        }
    }
}
