/*
 * Runs the database source plugins against real SQLite files built per test from SQL scripts and
 * checks their day loads, updates, version errors, setup wizard and search. Each test creates a
 * file with CreateDatabase and makes a timeline whose SourceAddress joins that path and a number
 * after ";;"; the tests pick 1 for the projects timeline and 2 for the tags timeline of the same
 * file. Load wraps the callback-based BeginLoad in a task. Each test gets a fresh temp directory
 * and plugin container, because xUnit builds a new instance of the class for every test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ClientPlugins.Timelines.CyveTorDatabase;
using ClientPlugins.Timelines.CyveTorDatabase.Wizard;
using ClientPlugins.Timelines.CyveTorSqLiteDatabase;
using CommonPlugins.Core;
using CyveTor.Tests.Plugins;
using Microsoft.Data.Sqlite;
using Oblatix.CyveTor.Client.ActivityTimelines;
using Oblatix.CyveTor.Client.Views;
using Oblatix.CyveTor.Client.Views.DayView;
using Oblatix.CyveTor.Common.Core;
using Oblatix.CyveTor.Plugins.Timelines;
using Oblatix.CyveTor.Shared.Ioc;
using Xunit;

namespace CyveTor.Tests.Timelines
{
    public class DatabaseTimelinesTests
    {
        /// <summary>
        /// Day value passed to the fetchers' Enumerate as both bounds; tests add offsets to it to
        /// widen or shift the searched range.
        /// </summary>
        private const int March4 = 738948;
        /// <summary>
        /// Holds every database file the tests create, and is also handed to the plugin host when
        /// it loads.
        /// </summary>
        private readonly string _directory = Directory.CreateTempSubdirectory("cyvetor-db").FullName;
        private readonly ServiceContainer _container;
        private readonly SourceTypeRegistry _sourceTypes;

        public DatabaseTimelinesTests()
        {
            _container = PluginHostFixture.Load(_directory, typeof(TagTimelinePlugin).Assembly, typeof(CyveTorDatabaseLoaderPlugin).Assembly, typeof(CyveTorSqLiteDatabasePlugin).Assembly);
            _sourceTypes = _container.GetInstance<SourceTypeRegistry>();
        }

        [Fact]
        public async Task DayLoadGivesEachTimelineOfTheFileItsActivitiesOfTheDayWithGroupsFoldersAndTimestamp()
        {
            var path = CreateDatabase("Old.sdf", "CyveTorDatabase.sql");
            // The ";;1" suffix selects the projects timeline inside the file; the tags timeline
            // below uses ";;2" on the same path.
            var projects = CreateTimeline("CyveTor/Generic/Group", 101, CyveTorDatabaseLoaderPlugin.SourceTypeName, path + ";;1");
            var tags = CreateTimeline("CyveTor/Generic/GroupList", 102, CyveTorDatabaseLoaderPlugin.SourceTypeName, path + ";;2");

            var (results, error) = await Load(projects, tags);

            Assert.Null(error);
            // The load reports the file's change timestamp; the update test starts from this
            // value, 10.
            Assert.Equal(10, results[projects].Timestamp);
            // The second activity's group has no folder, so Folder?.DisplayName yields null and
            // the string ends in "in ".
            Assert.Equal(new[] { "Design review Acme website in Clients", "Mail Internal in " }, results[projects].Activities.OrderBy(a => a.StartTime)
                .Select(a => $"{a.DisplayName} {a.Group.DisplayName} in {a.Group.Folder?.DisplayName}"));
            Assert.Equal("Clients", results[projects].Folders.Single().DisplayName);
            var meeting = results[tags].Activities.Single();
            Assert.Equal(("Weekly meeting", new DateTime(2024, 3, 4, 14, 0, 0)), (meeting.DisplayName, meeting.StartTime));
            // A tags activity can carry several groups; they come out in this order.
            Assert.Equal(new[] { "Meeting", "Billable" }, meeting.Groups.Select(g => g.DisplayName));
        }

        [Fact]
        public async Task UpdatesAfterATimestampReportTheAddedAndTheDeletedActivities()
        {
            // The changes script runs on the same file after the base script, so the update sees
            // rows added, changed or removed after timestamp 10.
            var path = CreateDatabase("Old.sdf", "CyveTorDatabase.sql", "CyveTorDatabaseChanges.sql");
            var projects = CreateTimeline("CyveTor/Generic/Group", 101, CyveTorDatabaseLoaderPlugin.SourceTypeName, path + ";;1");
            // The updater reports through a callback, so the test waits on this completion source.
            var completion = new TaskCompletionSource<Tuple<Dictionary<Timeline, DayViewUpdateResult>, Exception>>();

            // The per-timeline state 10 is the timestamp the first load returned; only changes
            // after it should be reported.
            _sourceTypes.DayViewUpdaters[CyveTorDatabaseLoaderPlugin.SourceTypeName].BeginGetUpdates(new Dictionary<Timeline, object> { { projects, 10 } },
                new DateTime(2024, 3, 4), new DateTime(2024, 3, 5), (r, e) => completion.TrySetResult(Tuple.Create(r, e)), null);
            var (results, error) = await completion.Task.WaitAsync(TimeSpan.FromMinutes(1));

            Assert.Null(error);
            var update = results[projects];
            // After the changes script the timestamp moves from 10 to 12; deleted activities come
            // back as ids only, here "11".
            Assert.Equal(12, update.Timestamp);
            Assert.Equal("Bug fixing", update.UpdatedActivities.Single().DisplayName);
            Assert.Equal(new[] { "11" }, update.DeletedActivityIds);
            Assert.Empty(update.UpdatedGroups);
        }

        [Fact]
        public async Task AFileOfAnotherVersionFailsTheLoadWithTheVersions()
        {
            var path = CreateDatabase("Old21.sdf", "CyveTorDatabase.sql");
            // The file is built by the same script and then only its version row is lowered, so
            // the version check is the one thing that fails.
            Execute(path, "update DatabaseVersion set Version = 21");
            var projects = CreateTimeline("CyveTor/Generic/Group", 101, CyveTorDatabaseLoaderPlugin.SourceTypeName, path + ";;1");

            var (results, error) = await Load(projects);

            Assert.IsType<InvalidDatabaseVersionException>(error);
            Assert.Equal("Invalid database version. Required 22, but is 21.", error.Message);
            // On the version failure the timeline still has an entry in the results, but its value
            // is null.
            Assert.Null(results[projects]);
        }

        [Fact]
        public async Task WizardListsTheTimelinesOfTheFileAndAddsTheChosenOneWhoseDayLoads()
        {
            var wizard = (AddCyveTorDatabaseSourceTimelineViewModel)_sourceTypes.AddTimelineViewModelFactories[CyveTorDatabaseLoaderPlugin.SourceTypeName]();
            wizard.State = new TimelineEditorWizardState();
            wizard.DatabasePath = CreateDatabase("Old.sdf", "CyveTorDatabase.sql");
            // Reads the timeline list from the chosen file, in file order: Projects, then Tags.
            wizard.LoadTimelinesCommand.Execute(null);
            Assert.Equal(new[] { "Projects", "Tags" }, wizard.Timelines.Select(t => t.DisplayName));

            // With no timeline selected the wizard refuses to go on.
            Assert.False(await wizard.CanMoveToNextPage());
            wizard.SelectedTimeline = wizard.Timelines[1];
            // Moving on succeeds once a timeline is selected, and it puts that timeline into
            // State.AddedTimelines, which the next line reads.
            Assert.True(await wizard.CanMoveToNextPage());

            var timeline = wizard.State.AddedTimelines.Single();
            // The timeline the wizard built is loaded like any other, showing that its address
            // points at the tags timeline.
            var (results, error) = await Load(timeline);
            Assert.Null(error);
            Assert.Equal(("Tags", "Weekly meeting"), (timeline.DisplayName, results[timeline].Activities.Single().DisplayName));
        }

        [Fact]
        public void SearchFindsTheActivitiesWhoseNameOrAskedForAdditionalDataHoldsEachWord()
        {
            var path = CreateDatabase("Old.sdf", "CyveTorDatabase.sql");
            var tags = CreateTimeline("CyveTor/Generic/GroupList", 102, CyveTorDatabaseLoaderPlugin.SourceTypeName, path + ";;2");
            var fetcher = _sourceTypes.ActivityFetchers[CyveTorDatabaseLoaderPlugin.SourceTypeName];

            // Without search text the fetcher returns every activity of the range, in the order
            // shown.
            Assert.Equal(new[] { "Client call", "Weekly meeting" }, fetcher.Enumerate(tags, March4, March4 + 1, null, false).Select(a => a.DisplayName));
            // With the last argument true, the additional data is searched too, and both words
            // have to match for "Client call" to be found.
            Assert.Equal("Client call", fetcher.Enumerate(tags, March4, March4 + 1, "ACME Call", true).Single().DisplayName);
            // With false only names are searched, and no name holds both "acme" and "call", so
            // nothing is found.
            Assert.Empty(fetcher.Enumerate(tags, March4, March4 + 1, "acme call", false));
            // A range whose start equals its end yields no activities from this fetcher, even for
            // a word that matches.
            Assert.Empty(fetcher.Enumerate(tags, March4, March4, "call", true));
        }

        [Fact]
        public void SqLiteFetcherGivesTheReportsActivitiesOfTheDatesWithTheirGroups()
        {
            // Built from a different script, so this file has the layout read by the SQLite
            // plugin; ";;7" selects the report.
            var path = CreateDatabase("New.db", "CyveTorSqLiteDatabase.sql");
            var report = CreateTimeline("CyveTor/Generic/GroupList", 103, CyveTorSqLiteDatabasePlugin.SourceTypeName, path + ";;7");
            var fetcher = _sourceTypes.ActivityFetchers[CyveTorSqLiteDatabasePlugin.SourceTypeName];

            var activities = fetcher.Enumerate(report, March4, March4 + 1, null, false).ToArray();

            Assert.Equal(new[] { "Acme kick-off", "Design review" }, activities.Select(a => a.DisplayName));
            Assert.Equal(new[] { "Acme website", "Meeting" }, activities[0].Groups.Select(g => g.DisplayName));
            // A single-group view of the second activity gives the group's color and its source
            // id.
            Assert.Equal((0xFF0000, "g-acme"), (activities[1].Group.Color, activities[1].Group.SourceId));
            // The start time is stored with a +01:00 offset and must come back converted to local
            // time.
            Assert.Equal(new DateTimeOffset(2024, 3, 4, 9, 0, 0, TimeSpan.FromHours(1)).LocalDateTime, activities[1].StartTime);
            // "offer" only matches the kick-off through its additional data, so the search flag
            // has to be true; the range spans two days.
            Assert.Equal("Acme kick-off", fetcher.Enumerate(report, March4, March4 + 2, "offer", true).Single().DisplayName);
            // An empty range three days later still yields exactly one activity, and that activity
            // has no groups.
            Assert.Empty(fetcher.Enumerate(report, March4 + 3, March4 + 3, null, false).Single().Groups);
        }

        private Timeline CreateTimeline(string typeName, int timelineId, string sourceTypeName, string sourceAddress)
        {
            // Timelines come from the container's factory at the current schema version; the tests
            // then set the id, source type and address by hand.
            var timeline = _container.GetInstance<ITimelineFactory>().Create(Timeline.CurrentSchemaVersion, typeName);
            timeline.TimelineId = timelineId;
            timeline.SourceTypeName = sourceTypeName;
            timeline.SourceAddress = sourceAddress;
            return timeline;
        }

        private async Task<(Dictionary<Timeline, DayViewLoadResult>, Exception)> Load(params Timeline[] timelines)
        {
            var completion = new TaskCompletionSource<(Dictionary<Timeline, DayViewLoadResult>, Exception)>();
            // Each timeline is given null as its state, so this is a full load, not an update.
            _sourceTypes.DayViewLoaders[CyveTorDatabaseLoaderPlugin.SourceTypeName].BeginLoad(timelines.ToDictionary(t => t, t => (object)null),
                new DateTime(2024, 3, 4), new DateTime(2024, 3, 5), (r, e) => completion.TrySetResult((r, e)));
            // TrySetResult keeps a second callback from throwing; the one-minute wait makes a
            // callback that never comes fail the test.
            return await completion.Task.WaitAsync(TimeSpan.FromMinutes(1));
        }

        private string CreateDatabase(string name, params string[] scripts)
        {
            var path = Path.Combine(_directory, name);
            // Scripts run in the order given, all on the same file, so later scripts can change
            // the rows of earlier ones.
            foreach (var script in scripts)
            {
                Execute(path, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Databases", script)));
            }

            return path;
        }

        private static void Execute(string path, string sql)
        {
            // With Pooling=False, disposing the connection closes the file instead of keeping it
            // open in the pool, so the plugins can then open the file themselves.
            using (var connection = new SqliteConnection($"Data Source={path};Pooling=False"))
            {
                connection.Open();
                var command = connection.CreateCommand();
                command.CommandText = sql;
                // A script text may hold several statements; all of them run in this one call.
                command.ExecuteNonQuery();
            }
        }
    }
}
