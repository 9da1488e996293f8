/*
 * Reads activities from a SQLite database file together with the groups and group lists they
 * reference, and maps them through LegacyEntityMapper. For each report found, group lists are read
 * first, since their member group ids extend the set of groups to read. Groups are then read and
 * mapped, group lists are built from them, and activities come last. Every lookup is scoped to one
 * report, and nothing is cached between calls.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ClientPlugins.Timelines.CyveTorDatabase;
using ClientPlugins.Timelines.CyveTorSqLiteDatabase.DBQueries;
using Microsoft.Data.Sqlite;
using Oblatix.CyveTor.Client.Plugins.Legacy;
using Oblatix.CyveTor.Plugins.Groups;
using Oblatix.CyveTor.Plugins.Timelines;
using Oblatix.CyveTor.Shared.Helpers;
using Shared.Storage.Reporting;

namespace ClientPlugins.Timelines.CyveTorSqLiteDatabase
{
    /// <summary>
    /// Reads the timelines of a SQLite database file, whose report tables (Ar_*) keep each timeline under its report id.
    /// </summary>
    public class CyveTorDatabaseReader
    {
        private readonly LegacyEntityMapper _legacyEntityMapper;

        public CyveTorDatabaseReader(LegacyEntityMapper legacyEntityMapper)
        {
            _legacyEntityMapper = legacyEntityMapper;
        }

        /// <summary>The activities that the query finds, with their groups and group lists, by report.</summary>
        public ReportActivities[] GetActivities(IDbConnection connection, Dictionary<int, Timeline> timelines, DbActivityQuery query)
        {
            // The activity rows are read completely before the per-report group queries run on the
            // same connection.
            return query.Enumerate(connection).ToArray().GroupBy(a => a.TimelineId).Select(report =>
            {
                var timeline = timelines[report.Key];
                var groupListIds = report.Where(a => a.GroupListId.HasValue).Select(a => a.GroupListId.Value).Distinct().ToArray();
                var dbGroupLists = new DbGroupListQuery().WithReportIds(report.Key).WithGroupListIds(groupListIds).Enumerate(connection).ToArray();
                // Groups named by group lists are read too, so the member lookup in the group-list
                // mapping finds each one; a member group missing from the file throws
                // KeyNotFoundException.
                var groupIds = report.Where(a => a.GroupId.HasValue).Select(a => a.GroupId.Value).Concat(dbGroupLists.SelectMany(gl => gl.GroupIds)).Distinct().ToArray();
                var groups = new DbGroupQuery().WithReportIds(report.Key).WithGroupIds(groupIds).Enumerate(connection).ToDictionary(g => g.GroupId, g => CreateGroup(g, timeline));
                var groupLists = dbGroupLists.ToDictionary(gl => gl.GroupListId, gl => _legacyEntityMapper.CreateGroupList(
                    gl.GroupListId, gl.SourceId, ToColor(gl.Color), false, gl.GroupIds.Select(id => groups[id]).ToArray(), timeline, gl.CurrentChangeId.Sequence));
                // Keyed by activity id; a repeated id within one report throws ArgumentException.
                return new ReportActivities(report.ToDictionary(a => a.ActivityId, a => _legacyEntityMapper.CreateActivity(a, timelines, groups, groupLists)));
            }).ToArray();
        }

        /// <summary>
        /// Opens read-only; a password is set on the builder only when one is given.
        /// </summary>
        public SqliteConnection OpenConnection(string path, string password = null)
        {
            var connectionString = new SqliteConnectionStringBuilder { DataSource = path, Mode = SqliteOpenMode.ReadOnly };
            if (!string.IsNullOrEmpty(password))
            {
                connectionString.Password = password;
            }

            var connection = new SqliteConnection(connectionString.ConnectionString);
            connection.Open();
            return connection;
        }

        private Group CreateGroup(ReportGroup group, Timeline timeline)
        {
            // A group with no colour gets 0.
            return _legacyEntityMapper.CreateGroup(group.GroupId, group.SourceId, group.Key, group.Name, ToColor(group.Color) ?? 0, group.SkipColor, group.Icon16, group.Icon32,
                null, null, timeline, false, group.CurrentChangeId.Sequence);
        }

        private static int? ToColor(string color)
        {
            // A null colour stays null instead of being converted.
            return color == null ? null : ColorHelper.ToRgb(color);
        }
    }
}
