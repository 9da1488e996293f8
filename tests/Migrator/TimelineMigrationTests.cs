/*
 * Checks the migrate command on timelines end to end, and reads activities directly through
 * SourceDatabaseReader. Every fact creates its own directory and source database, so nothing is
 * shared between facts. TwoTimelines seeds two timelines, a folder, a group, two group lists (list
 * 32 with no members) and a recent search pointing at timeline 2. Activities adds two activities
 * on timeline 1: one tied to group 21 and one tied to group list 31. The facts cover a run without
 * activities, a run with activities that is expected to fail, reading activities, and deleting the
 * source when settings.json asks for it.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CyveTor.Tests.Migrator
{
    /// <summary>
    /// This class shares the "Migrator" collection with SettingsMigrationTests, so the two never
    /// run at the same time.
    /// </summary>
    [Collection("Migrator")]
    public class TimelineMigrationTests
    {
        /// <summary>
        /// Timeline 2's fifth column, 'CyveTor/Generic/GroupList', is the value later expected as
        /// its BaseSchemaName. Its Key 'CyveTor/Tags' is expected as its change log's SchemaKey.
        /// </summary>
        private static readonly string[] TwoTimelines =
        {
            "INSERT INTO Timelines VALUES (1, 'CyveTor/Generic/Group', 'Projects', 0, 'CyveTor/Generic/Group', 'CyveTor/Local', '', 0, '')",
            "INSERT INTO Timelines VALUES (2, 'CyveTor/Tags', 'Tags', 1, 'CyveTor/Generic/GroupList', 'CyveTor/Local', '', 0, '')",
            "INSERT INTO Folders VALUES (11, 'clients', NULL, 'Clients', 1)",
            "INSERT INTO Groups VALUES (21, 'acme', 'ACME', 0, 0, 0, '#FF8800', '', 0, 0, 11)",
            "INSERT INTO GroupLists VALUES (31, 'acme-meeting', 'ACME meeting', 0, '', 0)",
            "INSERT INTO GroupListGroups VALUES (31, 21, 0)",
            "INSERT INTO GroupLists VALUES (32, 'empty', 'Empty', 1, '', 0)",
            "INSERT INTO Settings VALUES ('RecentSearches', '{\"Searches\":[{\"SearchText\":\"report\",\"TimelineKeyId\":2}]}')"
        };

        /// <summary>
        /// Activity 41 has GroupId 21, a NULL GroupListId and NULL TextData. Activity 42 has a NULL
        /// GroupId, GroupListId 31 and TextData '&lt;d/&gt;'.
        /// </summary>
        private static readonly string[] Activities =
        {
            "INSERT INTO Activities VALUES (41, 'a1', 0, 1, 'app', 'k', '', 1, 'g1', 21, NULL, '2024-03-04 09:00:00', '2024-03-04 10:30:00', 'ACME call', NULL)",
            "INSERT INTO Activities VALUES (42, 'a2', 0, 1, 'app', 'k', '', 1, 'g2', NULL, 31, '2024-03-04 11:00:00', '2024-03-04 11:15:00', 'Meeting', '<d/>')"
        };

        [Fact]
        public async Task TimelinesWithoutActivitiesGetViewTimelinesAndChangeLogsAndTheDatabaseIsReplaced()
        {
            var dataDirectory = MigratorRun.CreateDirectory();
            var sourcePath = SourceDatabase.Create(dataDirectory, TwoTimelines);

            var (exitCode, output) = await MigratorRun.RunAsync("migrate", "data-dir", dataDirectory, "temp-dir", Path.Combine(dataDirectory, "temp"));

            Assert.Equal(0, exitCode);
            // Split on '\n' followed by Trim also strips any '\r', so the output must contain a
            // line that is exactly "100".
            Assert.Contains("100", output.Split('\n').Select(l => l.Trim()));
            // No settings.json asks for deletion, so the source file must still be there.
            Assert.True(File.Exists(sourcePath));
            var target = Path.Combine(dataDirectory, "CyveTorCore.db");
            var timelines = SourceDatabase.Documents(target, "ViewTimeline").Select(JObject.Parse).ToArray();
            // ViewTimeline documents are read in write order, which follows timeline ids 1 and 2.
            Assert.Equal(new[] { "Projects", "Tags" }, timelines.Select(t => (string)t["DisplayName"]));
            Assert.Equal("CyveTor/Generic/GroupList", (string)timelines[1]["BaseSchemaName"]);
            var changeLogs = SourceDatabase.Documents(target, "ChangeLogDto").Select(JObject.Parse).ToArray();
            // Checked pairwise in order: each change log's key equals its view timeline's
            // TimelineKey.
            Assert.Equal(timelines.Select(t => (string)t["TimelineKey"]), changeLogs.Select(c => (string)c["ChangeLogKey"]));
            Assert.Equal(new[] { "CyveTor/Generic/Group", "CyveTor/Tags" }, changeLogs.Select(c => (string)c["SchemaKey"]));
            // Each change log has a data table named after its key; the brackets quote that name.
            // Without activities, the first table must be empty.
            Assert.Equal("0", SourceDatabase.Query(target, $"SELECT COUNT(*) FROM [ChangeLog_{changeLogs[0]["ChangeLogKey"]}_Data]").Single());
            // The search's old TimelineKeyId 2 is expected to be replaced by timeline 2's new
            // TimelineKey.
            Assert.Equal((string)timelines[1]["TimelineKey"], (string)SourceDatabase.Documents(target, "RecentSearches").Select(JObject.Parse).Single()["Searches"][0]["TimelineKey"]);
        }

        [Fact]
        public async Task TimelineWithActivitiesReachesTheHiddenBatchSizeAndLeavesTheSource()
        {
            var dataDirectory = MigratorRun.CreateDirectory();
            var sourcePath = SourceDatabase.Create(dataDirectory, TwoTimelines.Concat(Activities).ToArray());
            // The settings ask for the source to be deleted, yet the fact expects it to survive.
            File.WriteAllText(Path.Combine(dataDirectory, "settings.json"), "{ \"DeleteSourceDatabase\": true }");

            var (exitCode, output) = await MigratorRun.RunAsync("migrate", "data-dir", dataDirectory, "temp-dir", Path.Combine(dataDirectory, "temp"));

            // With activities in the source, the run is expected to exit with 1, print this error,
            // keep the source file and leave no CyveTorCore.db.
            Assert.Equal(1, exitCode);
            Assert.Contains("ERROR: The type initializer for 'Tables' threw an exception.", output);
            Assert.True(File.Exists(sourcePath));
            Assert.False(File.Exists(Path.Combine(dataDirectory, "CyveTorCore.db")));
        }

        [Fact]
        public void ActivitiesAreReadWithTheirTimesAndGroups()
        {
            var sourcePath = SourceDatabase.Create(MigratorRun.CreateDirectory(), TwoTimelines.Concat(Activities).ToArray());

            // The reader is built with null as its second argument. GetActivities(1) reads only
            // the activities of timeline 1.
            var activities = new SourceDatabaseReader(sourcePath, null).GetActivities(1, CancellationToken.None).ToArray();

            // The times are expected as DateTime values parsed from the stored text, and NULL
            // columns as null.
            Assert.Equal(
                new (int?, int?, DateTime?, DateTime?, string, string)[]
                {
                    (21, null, new DateTime(2024, 3, 4, 9, 0, 0), new DateTime(2024, 3, 4, 10, 30, 0), "ACME call", null),
                    (null, 31, new DateTime(2024, 3, 4, 11, 0, 0), new DateTime(2024, 3, 4, 11, 15, 0), "Meeting", "<d/>")
                },
                activities.Select(a => (a.GroupId, a.GroupListId, a.StartLocalTime, a.EndLocalTime, a.Title, a.TextData)));
            // Group lists are returned in the requested order. List 32 has no member rows, so it
            // gives an empty array rather than being left out.
            Assert.Equal(new[] { new[] { 21 }, new int[0] }, new SourceDatabaseReader(sourcePath, null).GetGroupLists(new[] { 31, 32 }, CancellationToken.None).Select(l => l.GroupIds));
        }

        [Fact]
        public async Task SourceIsDeletedWhenTheSettingsSaySo()
        {
            var dataDirectory = MigratorRun.CreateDirectory();
            // With no statements, the source holds only empty tables.
            var sourcePath = SourceDatabase.Create(dataDirectory);
            // DeleteSourceDatabase is written here as the string "true" rather than a JSON
            // boolean, and the run is still expected to delete the source.
            File.WriteAllText(Path.Combine(dataDirectory, "settings.json"), new JObject { ["DeleteSourceDatabase"] = "true", ["DataDir"] = dataDirectory }.ToString());

            var (exitCode, output) = await MigratorRun.RunAsync("migrate", "data-dir", dataDirectory, "temp-dir", Path.Combine(dataDirectory, "temp"));

            Assert.Equal(0, exitCode);
            Assert.Contains("INFO: Deleting source database...", output);
            Assert.False(File.Exists(sourcePath));
        }
    }
}
