/*
 * Streams the activities of one timeline stored in a SQL Server Compact database file, optionally
 * filtered by a query. Enumerate parses the timeline's source address into the database file and
 * that file's own timeline id, then opens a connection through CyveTorDatabaseReader. It builds a
 * DbActivityQuery for that id and date range, and lets the reader load the activities along with
 * their groups and group lists. Activities the query matcher rejects are dropped. As an iterator,
 * Enumerate does no work until enumerated, and each connection stays open until its activities are
 * yielded or the enumerator is disposed.
 */
using Oblatix.CyveTor.Client.Plugins;
using Oblatix.CyveTor.Common.Servers.Repositories;
using Oblatix.CyveTor.Plugins.Timelines;
using Oblatix.CyveTor.Shared.CyveTorGrammar;
using Oblatix.CyveTor.Shared.CyveTorGrammar.QueryEvaluation;
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Linq;
using Activity = Oblatix.CyveTor.Plugins.Activities.Activity;

namespace ClientPlugins.Timelines.CyveTorDatabase
{
    public class CyveTorDatabaseActivityFetcher : IActivityFetcher
    {
        private readonly CyveTorDatabaseReader _databaseReader;
        private readonly MTGrammarWrapper _queryParser;
        private readonly IPE _ipe;

        public CyveTorDatabaseActivityFetcher(CyveTorDatabaseReader databaseReader, MTGrammarWrapper queryParser, IPE ipe)
        {
            _databaseReader = databaseReader;
            _queryParser = queryParser;
            _ipe = ipe;
        }

        public IEnumerable<Activity> Enumerate(Timeline timeline, int startDate, int endDate, string query, bool matchAdditionalData)
        {
            // A null matcher lets every activity through, and an empty or null query builds no
            // matcher.
            var queryMatcher = !String.IsNullOrEmpty(query) ? new QueryToActivityMatcher(_queryParser, query) : null;
            var timelinesByDatabases = GroupTimelinesByDatabase(new[] { timeline });

            foreach (var kvp in timelinesByDatabases)
            {
                var databaseInfo = kvp.Key;
                var timelines = kvp.Value;

                // Maps the database's own timeline id to the client Timeline, which the reader
                // uses to attach rows to their timeline; with one timeline there is one entry.
                var timelinesById = timelines.ToDictionary(t => t.Item2, t => t.Item1);
                // Caches that the reader fills during its nested loads; they start empty for each
                // database, so nothing read from one file is reused for another.
                var folders = new Dictionary<int, Oblatix.CyveTor.Plugins.Folders.Folder>();
                var groups = new Dictionary<int, Oblatix.CyveTor.Plugins.Groups.Group>();
                var groupLists = new Dictionary<int, Oblatix.CyveTor.Plugins.GroupLists.GroupList>();

                using (var connection = _databaseReader.OpenConnection(databaseInfo.Path, databaseInfo.Password))
                {
                    // FromDate is compared with EndLocalDate and ToDate with StartLocalDate, so
                    // every activity overlapping the range is returned, latest end first.
                    var activityQuery = new DBQueries.DbActivityQuery()
                        .WithTimelineIds(timelinesById.Keys.ToArray())
                        .WithFromDate(startDate)
                        .WithToDate(endDate)
                        .WithOrderByEndLocalDateDescending(true);

                    // All matching rows are loaded into an array before the query filter runs.
                    var activities = _databaseReader.GetActivities(connection, activityQuery, timelinesById, folders, groups, groupLists);

                    foreach (var activity in activities.Where(activity => queryMatcher == null || queryMatcher.IsSatisfiedBy(activity, matchAdditionalData)))
                        yield return activity;

                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Pairs each timeline with its database timeline id and groups the pairs by
        /// CyveTorDatabaseInfo, so timelines in one file share a connection; a malformed source
        /// address makes Parse throw.
        /// </summary>
        private Dictionary<CyveTorDatabaseInfo, Tuple<Timeline, int>[]> GroupTimelinesByDatabase(IEnumerable<Timeline> timelines)
        {
            return timelines
                .Select(t => new { Timeline = t, Info = CyveTorDatabaseTimelineInfo.Parse(t.SourceAddress, _ipe) })
                .GroupBy(x => x.Info.Database)
                .ToDictionary(g => g.Key, g => g.Select(t => Tuple.Create(t.Timeline, t.Info.TimelineId)).ToArray());
        }
    }
}
