/*
 * Streams the activities of one timeline stored in a SQLite database file, optionally filtered by
 * a query. Enumerate parses the source address in the older file's format, whose id part is a
 * report id. It opens the file read-only through the SQLite CyveTorDatabaseReader and builds a
 * DbActivityQuery for that report and date range. The reader returns activities by report, each
 * set keyed by activity id; these are flattened, filtered by the query matcher and yielded. As an
 * iterator, Enumerate does nothing until enumerated, and the connection is disposed when
 * enumeration ends or the enumerator is disposed.
 */
using ClientPlugins.Timelines.CyveTorSqLiteDatabase.DBQueries;
using Oblatix.CyveTor.Client.Plugins;
using Oblatix.CyveTor.Common.Servers.Repositories;
using Oblatix.CyveTor.Plugins;
using Oblatix.CyveTor.Plugins.Activities;
using Oblatix.CyveTor.Plugins.Timelines;
using Oblatix.CyveTor.Shared;
using Oblatix.CyveTor.Shared.CyveTorGrammar;
using Oblatix.CyveTor.Shared.CyveTorGrammar.QueryEvaluation;
using System;
using System.Collections.Generic;
using System.Linq;
using CyveTorDatabaseInfo = ClientPlugins.Timelines.CyveTorDatabase.CyveTorDatabaseInfo;

namespace ClientPlugins.Timelines.CyveTorSqLiteDatabase
{
    public class CyveTorDatabaseActivityFetcher : IActivityFetcher
    {
        private readonly CyveTorDatabaseReader _databaseReader;
        private readonly Oblatix.CyveTor.Shared.CyveTorGrammar.MTGrammarWrapper _queryParser;
        private readonly Oblatix.CyveTor.Common.Servers.Repositories.IPE _ipe;

        public CyveTorDatabaseActivityFetcher(
            CyveTorDatabaseReader databaseReader, 
            Oblatix.CyveTor.Shared.CyveTorGrammar.MTGrammarWrapper queryParser,
            Oblatix.CyveTor.Common.Servers.Repositories.IPE ipe)
        {
            _databaseReader = databaseReader;
            _queryParser = queryParser;
            _ipe = ipe;
        }

        public IEnumerable<Activity> Enumerate(Timeline timeline, int startDate, int endDate, string query, bool matchAdditionalData)
        {
            // Null means no filtering; an empty or null query builds no matcher.
            var queryMatcher = !string.IsNullOrEmpty(query) ? new QueryToActivityMatcher(_queryParser, query) : null;
            var timelineDatabases = this.GroupTimelinesByDatabase(new[] { timeline });

            foreach (var kvp in timelineDatabases)
            {
                var database = kvp.Key;
                var databaseTimelinesReports = kvp.Value;

                // Maps report id to client Timeline; the reader looks timelines up by the report
                // id it finds on each row.
                var timelinesById = databaseTimelinesReports.ToDictionary(t => t.Item2, t => t.Item1);

                // Unlike the SQL Server Compact reader, no schema version is checked here.
                using (var connection = this._databaseReader.OpenConnection(database.Path, database.Password))
                {
                    // The dates filter by overlap: FromDate against EndLocalDate, and ToDate
                    // against StartLocalDate.
                    var activityQuery =
                            new DbActivityQuery()
                                .WithReportIds(timelinesById.Keys.ToArray())
                                .WithFromDate(startDate)
                                .WithToDate(endDate)
                                .WithOrderByEndLocalDateDescending(true);

                    // Groups and group lists are read per report inside this call; no caches are
                    // kept between calls.
                    var activityResults = this._databaseReader.GetActivities(connection, timelinesById, activityQuery);

                    // The whole result is loaded before any activity is filtered.
                    var matchingActivities =
                        activityResults
                            .SelectMany(x => x.Activities.Values)
                            .Where(activity => queryMatcher == null ||
                                               queryMatcher.IsSatisfiedBy(activity, matchAdditionalData));
                    foreach (var activity in matchingActivities)
                    {
                        yield return activity;
                    }
                }
            }
        }

        /// <summary>
        /// Same grouping as the SQL Server Compact fetcher, keyed by the shared CyveTorDatabaseInfo
        /// type and pairing each timeline with its report id.
        /// </summary>
        private Dictionary<CyveTorDatabaseInfo, Tuple<Timeline, int>[]> GroupTimelinesByDatabase(IEnumerable<Timeline> timelines)
        {
            return timelines
                .Select(t => new
                {
                    Timeline = t,
                    Info = CyveTorDatabaseTimelineInfo.Parse(t.SourceAddress, this._ipe)
                })
                .GroupBy(x => x.Info.Database)
                .ToDictionary(g => g.Key, g => g.Select(t => Tuple.Create(t.Timeline, t.Info.ReportId)).ToArray());
        }
    }
}
