/*
 * Runs the migrator's migrate command once on a seeded old database and checks where each kind of
 * old setting ends up in the new database and in settings.json. The fixture's constructor creates
 * a directory and fills CyveTor.sdf through SourceDatabase.Create with settings rows, servers, tag
 * sources, statistics, one timeline without activities and a timesheet. It then runs the migrator
 * and keeps the exit code and output. xUnit builds the fixture once for the test class, so every
 * fact reads the same migrated target and none of them migrates again.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CyveTor.Tests.Migrator
{
    /// <summary>One migration of an old database holding settings and one timeline without activities, as the command line runs it.</summary>
    public class SettingsMigrationFixture
    {
        /// <summary>
        /// The constructor cannot await, so it blocks on RunAsync with GetAwaiter().GetResult(). An
        /// exception from the run is rethrown here, and every fact in the class fails with it.
        /// </summary>
        public SettingsMigrationFixture()
        {
            // This one directory holds the source CyveTor.sdf and, after the run, the target
            // CyveTorCore.db and settings.json. The command line passes it as data-dir, with
            // temp-dir under it.
            DataDirectory = MigratorRun.CreateDirectory();
            // The statements run in order after the schema and give values by position, so each
            // row must match its table's column order in SourceDatabase.Schema. Two server rows
            // and two server tag-source instances point at servers 1 and 2, but the facts expect
            // only the instance for server 1 to survive. Statistics 5 and 9 belong to group 5
            // ('Input') and statistic 7 to group 2 ('Clients'). The last GroupStatisticsGroup row
            // has a NULL GroupId and FolderId 11, and the facts expect it to become a folder key.
            SourceDatabase.Create(DataDirectory,
                "INSERT INTO Settings VALUES ('DatabaseSettings', '{\"DatabaseId\":\"db-42\",\"InstanceName\":\"/old/Data\",\"IsDefaultInstanceName\":false}')",
                "INSERT INTO Settings VALUES ('PinnedTagsDocument', '{\"PinnedTags\":[{\"Tags\":[\"Project A\"],\"Notes\":\" \",\"IsBillable\":true,\"PinIndex\":2}]}')",
                "INSERT INTO Settings VALUES ('LastActiveTagController', '{\"Name\":\"Stopwatch\"}')",
                "INSERT INTO Settings VALUES ('LastStopwatchTag', '{\"LastTags\":[\"Project A\"],\"LastNotes\":\"writing\"}')",
                "INSERT INTO Settings VALUES ('LastTimerDurationsNew', '{\"LastTimerDurationList\":[{\"Key\":\"short\",\"Value\":\"00:25:00\"}]}')",
                "INSERT INTO Settings VALUES ('LastPomodoroStatus', '{\"LastWorkTags\":[\"Project A\"],\"LastWorkNotes\":\"w\",\"LastBreakTags\":[\"Break\"],\"LastBreakNotes\":\"b\"}')",
                "INSERT INTO Settings VALUES ('RecentSearches', '{\"Searches\":[{\"SearchText\":\"report\",\"TimelineKeyId\":1}]}')",
                "INSERT INTO Settings VALUES ('QuickBooksExportSettings', '{\"ApplicationId\":\"app\",\"RealmId\":\"realm\",\"SkipLastNSeconds\":30,\"UnitPrice\":12.5}')",
                "INSERT INTO Settings VALUES ('DisplayedTags', '3')",
                "INSERT INTO TagShortcuts VALUES ('{\"TagGroups\":[\"Project A\",\"Meeting\"],\"Notes\":\"standup\",\"Key\":\"m\"}')",
                "INSERT INTO Servers VALUES (2, 'jira', 'https://127.0.0.1:9443', '1.0', NULL, 0)",
                "INSERT INTO Servers VALUES (1, '', 'https://127.0.0.1:8443', '5.1', 'token-1', 1)",
                "INSERT INTO ServerObjects VALUES (1, 'Server', '{\"Username\":\"anna\",\"Password\":\"secret\",\"SyncInterval\":15}')",
                "INSERT INTO TagSourceInstances VALUES ('g-7', '{\"ServiceProviderId\":\"CyveTor.TagSource.ServerTags\",\"Name\":\"Server tags\",\"SerializedSettings\":\"{\\\"ServerId\\\":1}\",\"DocumentId\":7}')",
                "INSERT INTO TagSourceInstances VALUES ('g-9', '{\"ServiceProviderId\":\"CyveTor.TagSource.ServerTags\",\"Name\":\"Other server tags\",\"SerializedSettings\":\"{\\\"ServerId\\\":2}\",\"DocumentId\":9}')",
                "INSERT INTO TagSourceInstances VALUES ('g-8', '{\"ServiceProviderId\":\"CyveTor.TagSource.Local\",\"Name\":\"My tags\",\"StartingTags\":[\"Project A\"],\"SerializedSettings\":\"{\\\"Color\\\":5}\",\"DocumentId\":8}')",
                "INSERT INTO TagSourceInstanceCaches VALUES ('g-8', '{\"Tags\":[{\"Tags\":[\"Project A\",\"Meeting\"],\"Notes\":\"standup\"}],\"Timestamp\":\"t-1\",\"TagSourceInstanceId\":8}')",
                "INSERT INTO StatisticsGroup VALUES (2, 0, '', 0, '', 0, 0, 0, 'Clients', 3, 1, 12, 1)",
                "INSERT INTO StatisticsGroup VALUES (5, 0, '', 0, '', 0, 0, 0, 'Input', 0, 2, NULL, NULL)",
                "INSERT INTO Statistics VALUES (5, 'pc', '', 0, '', '', 0, '', '2024-01-01 08:00:00', '2024-01-01 09:00:00', 3600, 5, 0, 'Input', 0, 'Day', 1)",
                "INSERT INTO Statistics VALUES (7, 'pc', '', 0, '', '', 0, '', '2024-01-01 08:00:00', '2024-01-01 09:00:00', 3600, 2, 0, 'Clients', 0, 'Week', 0)",
                "INSERT INTO Statistics VALUES (9, 'pc', '', 0, '', '', 0, '', '2024-01-01 08:00:00', '2024-01-01 09:00:00', 3600, 5, 5, 'Hours', 4, 'Month', 1)",
                "INSERT INTO Timelines VALUES (5, 'CyveTor/Generic/Group', 'Hours', 0, 'CyveTor/Generic/Group', 'CyveTor/Local', '', 0, '')",
                "INSERT INTO TopStatistics VALUES (5, 'UserInput', '', 10, 11)",
                "INSERT INTO GroupStatistics VALUES (21, '', 7, 'Or')",
                "INSERT INTO GroupStatisticsGroup VALUES (0, 21, 0, 0, 7, NULL)",
                "INSERT INTO GroupStatisticsGroup VALUES (0, 22, 1, 0, 7, NULL)",
                "INSERT INTO GroupStatisticsGroup VALUES (0, NULL, 2, 0, 7, 11)",
                "INSERT INTO Groups VALUES (21, 'acme', 'ACME', 0, 0, 0, '', '', 0, 0, 11)",
                "INSERT INTO Groups VALUES (22, 'globex', 'Globex', 0, 0, 0, '', '', 0, 0, 11)",
                "INSERT INTO Folders VALUES (11, 'clients', NULL, 'Clients', 1)",
                "INSERT INTO TimeSheets VALUES ('{\"DateRangeViewSave\":{\"DateRangeType\":1,\"From\":738000,\"To\":738006},\"Filter\":{\"TagSequence\":\"Project A\",\"ExactMatch\":true,\"TagIds\":[]},\"TimelineSelectViewSave\":{\"SelectedTimelines\":[]},\"Aggregation\":{\"AggregateTags\":true},\"ThresholdMilliseconds\":60000}')");

            (ExitCode, Output) = MigratorRun.RunAsync("migrate", "data-dir", DataDirectory, "temp-dir", Path.Combine(DataDirectory, "temp")).GetAwaiter().GetResult();
            // The facts find the target by this fixed file name in the data directory.
            TargetPath = Path.Combine(DataDirectory, "CyveTorCore.db");
        }

        public string DataDirectory { get; }
        public string TargetPath { get; }
        public int ExitCode { get; }
        public string Output { get; }

        /// <summary>
        /// Single throws unless the collection holds exactly one document, so any fact that reads
        /// through this method also asserts there is only one.
        /// </summary>
        public JObject Document(string collection) => JObject.Parse(SourceDatabase.Documents(TargetPath, collection).Single());
    }

    /// <summary>
    /// xUnit does not run test classes in the same named collection in parallel, so these facts
    /// never overlap with TimelineMigrationTests, which shares the collection.
    /// </summary>
    [Collection("Migrator")]
    public class SettingsMigrationTests : IClassFixture<SettingsMigrationFixture>
    {
        private readonly SettingsMigrationFixture _run;

        /// <summary>
        /// xUnit passes in the one shared fixture, already migrated.
        /// </summary>
        public SettingsMigrationTests(SettingsMigrationFixture run)
        {
            _run = run;
        }

        [Fact]
        public void GlobalSettingsKeepTheDataFolderAndTheDatabaseId()
        {
            // Only this fact checks the exit code; the others assume the run succeeded.
            Assert.Equal(0, _run.ExitCode);
            // The old DatabaseSettings row has InstanceName '/old/Data' with IsDefaultInstanceName
            // false, and that path is expected as DataFolder in settings.json.
            Assert.Equal("/old/Data", (string)JObject.Parse(File.ReadAllText(Path.Combine(_run.DataDirectory, "settings.json")))["DataFolder"]);
            // The old DatabaseId is expected as the Primary value of the single StringPair
            // document.
            Assert.Equal("db-42", (string)_run.Document("StringPair")["Primary"]);
        }

        [Fact]
        public void DynamicSettingsHoldServersShortcutsPinnedAndDisplayedTags()
        {
            var values = _run.Document("DynamicSettings")["Values"];
            // MasterServer is expected to be the row with ServerID 1, which has the access token
            // and LastServerSyncType 1, even though the ServerID 2 row was inserted first.
            var master = values["MasterServer"];
            Assert.Equal("https://127.0.0.1:8443", (string)master["Url"]);
            Assert.Equal("onUpload", (string)master["ApproveTagsType"]);
            // The stored password text must not be copied as it is. Its new form is not checked.
            Assert.NotEqual("secret", (string)master["Password"]);
            // Single also asserts that server 2 is the only other server.
            Assert.Equal("https://127.0.0.1:9443", (string)values["OtherServers"].Single()["Url"]);
            // The shortcut's TagGroups array is expected under Tags, in the same order.
            Assert.Equal(new[] { "Project A", "Meeting" }, values["TagShortcuts"][0]["Tags"].Values<string>());
            var pinned = values["PinnedTags"].Single();
            // IsBillable true is expected to add the "$Billable" tag after the pin's own tags.
            Assert.Equal(new[] { "Project A", "$Billable" }, pinned["Tags"].Values<string>());
            // The Notes value of a single space must become a JSON null that is present. A missing
            // Notes property would make pinned["Notes"] null, and reading .Type from it would
            // throw.
            Assert.Equal(JTokenType.Null, pinned["Notes"].Type);
            // The DisplayedTags value is the bare text '3', and it is expected as the number 3.
            Assert.Equal(3, (int)values["DisplayedTags"]);
        }

        [Fact]
        public void StatisticsGoUnderTheirOwnGroupWithTheirNamesAndFolderKeys()
        {
            // Documents returns the groups in rowid order. groups[0] is group 2 ('Clients') and
            // groups[1] is group 5 ('Input').
            var groups = SourceDatabase.Documents(_run.TargetPath, "StatisticsGroupDto").Select(JObject.Parse).ToArray();
            // Statistic 7 is the only statistic of group 2, so Single also asserts that no other
            // statistic went there.
            var clients = groups[0]["Statistics"].Single();
            // Statistic 5 (Position 0) is expected first in group 5, and statistic 9 (Position 4)
            // is expected second.
            var input = groups[1]["Statistics"][0];
            // Group row (2, …, 'Clients', 3, 1, 12, 1) fills FirstImportedDate=3,
            // LastImportedDate=1 and ImportedStatisticsCount=12. The expected result is
            // StatisticsGroupType 3, DisplayOrder 1 and ChartType 12.
            Assert.Equal(("Clients", 1, 3, 12), ((string)groups[0]["Name"], (int)groups[0]["DisplayOrder"], (int)groups[0]["StatisticsGroupType"], (int)groups[0]["ChartType"]));
            Assert.Equal("Input", (string)groups[1]["Name"]);
            // Operator 'Or' comes from the GroupStatistics row with GroupStatisticsId 7, which is
            // statistic 7's id.
            Assert.Equal(("Clients", "Or", 1), ((string)clients["Name"], (string)clients["Operator"], (int)clients["GroupKeys"][0]["ReportGroupType"]));
            // The two rows with GroupId 21 and 22 (GroupIndex 0 and 1) are expected as group keys,
            // in that order, carrying the Groups' Name values rather than their Key values.
            Assert.Equal(new[] { "ACME", "Globex" }, clients["GroupKeys"].Select(k => (string)k["Key"]));
            // The GroupStatisticsGroup row with FolderId 11 is expected to yield folder 11's Name
            // 'Clients', not its Key 'clients'.
            Assert.Equal("Clients", (string)clients["FolderKeys"].Single());
            // The TopStatistics row (ItemId 5, ItemCount 10, GroupId 11) gives statistic 5
            // TopCount 10, and its FolderKey is folder 11's Name.
            Assert.Equal(("Input", 10, 1, "Clients"), ((string)input["Name"], (int)input["TopCount"], (int)input["TopType"], (string)input["FolderKey"]));
            Assert.Equal(2, groups[1]["Statistics"].Count());
            var hours = groups[1]["Statistics"][1];
            // Statistic 9 has TimelineId 5, and the timeline with id 5 is named 'Hours'.
            // SchemaName is expected as the text "5".
            Assert.Equal(("Hours", "5", true), ((string)hours["Name"], (string)hours["SchemaName"], (bool)hours["IsVisible"]));
        }

        [Fact]
        public void ActiveTagsAreMigrated()
        {
            // Each old active-tag row is expected as its own single document. The old property
            // names change, for example LastNotes becomes Notes.
            Assert.Equal("Stopwatch", (string)_run.Document("LastActiveTagController")["Name"]);
            Assert.Equal("writing", (string)_run.Document("LastStopwatchTag")["Notes"]);
            // The old key LastTimerDurationsNew becomes collection LastTimerDurations, and the
            // list LastTimerDurationList becomes DurationList, with the duration text kept.
            Assert.Equal("00:25:00", (string)_run.Document("LastTimerDurations")["DurationList"][0]["Value"]);
            // LastPomodoroStatus becomes LastPomodoroTag, and LastBreakTags is expected under
            // BreakTag.Tags.
            Assert.Equal("Break", (string)_run.Document("LastPomodoroTag")["BreakTag"]["Tags"][0]);
        }

        [Fact]
        public void TagSourcesKeepThePrimaryServersTagsAndTheirCaches()
        {
            // The instance for server 2 is expected to be dropped. Only the server 1 instance and
            // the local one remain, in that order.
            var instances = SourceDatabase.Documents(_run.TargetPath, "TagSourceInstanceDocument").Select(JObject.Parse).ToArray();
            Assert.Equal(new[] { "Server tags", "My tags" }, instances.Select(i => (string)i["Name"]));
            // The server instance's server_id is expected to be empty text, not the old ServerId
            // 1.
            Assert.Equal("", (string)instances[0]["Settings"]["server_id"]);
            // Query returns the Id column as text. The local instance is found by its name inside
            // the stored JSON.
            var localId = SourceDatabase.Query(_run.TargetPath, "SELECT Id FROM Documents WHERE Collection = 'TagSourceInstanceDocument' AND Document LIKE '%My tags%'").Single();
            var list = _run.Document("TagCombinationListId");
            // The cache row was stored under the old GUID key g-8. It is expected to point at the
            // local instance's new document Id.
            Assert.Equal(localId, (string)list["TagCombinationListId"]);
            Assert.Equal("standup", (string)list["TagCombinations"][0]["Notes"]);
        }

        [Fact]
        public void QuickBooksSettingsTimesheetsAndRecentSearchesAreMigrated()
        {
            // The export settings row is expected as its own single document, keeping RealmId.
            Assert.Equal("realm", (string)_run.Document("QuickBooksSettings")["RealmId"]);
            var timesheet = _run.Document("Timesheet");
            // The nested Filter.TagSequence is flattened to FilterTagSequence.
            Assert.Equal("Project A", (string)timesheet["FilterTagSequence"]);
            // ThresholdMilliseconds is expected as Threshold with the same number, 60000.
            Assert.Equal(60000, (int)timesheet["Threshold"]);
            // The one old search refers to TimelineKeyId 1. This database has only timeline 5, so
            // the search is expected to be dropped and the list left empty.
            Assert.Empty(_run.Document("RecentSearches")["Searches"]);
        }
    }
}
