/*
 * Tests the Outlook calendar plugin without a running Outlook: the constructor writes an
 * Outlook.Application.json file into a temp folder and points the CYVETOR_STANDINS variable at
 * that folder, and the importer reads its categories, folders and appointments from it. The tests
 * cover the day view loader, group choice by category or subject, the listing of calendar folders,
 * the error when Outlook.Application is not found, and OutlookGroups. The environment variable is
 * process-wide, so the class sits in the "DesktopPrograms" collection and Dispose clears the
 * variable and removes the folder again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using ClientPlugins.Timelines.OutlookCalendar;
using CyveTor.Tests.Plugins;
using Oblatix.CyveTor.Client.ActivityTimelines;
using Oblatix.CyveTor.Client.Views.DayView;
using Oblatix.CyveTor.Common.Core;
using Oblatix.CyveTor.Plugins.Activities;
using Oblatix.CyveTor.Plugins.Groups;
using Oblatix.CyveTor.Plugins.Timelines;
using Xunit;

namespace CyveTor.Tests.Timelines
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another, which keeps tests that change
    /// CYVETOR_STANDINS from running at the same time.
    /// </summary>
    [Collection("DesktopPrograms")]
    public class OutlookCalendarTests : IDisposable
    {
        /// <summary>
        /// Only the Calendar and Private folders set DefaultItemType 1; the Review appointment
        /// falls on the next day and Late call starts the day before, so both test the range
        /// limits.
        /// </summary>
        private const string Outlook = @"{ ""Categories"": [ { ""Name"": ""Meetings"", ""Color"": 4 }, { ""Name"": ""Travel"", ""Color"": 1 } ],
  ""Folders"": [ { ""Name"": ""me"", ""EntryID"": ""store"", ""Folders"": [
    { ""Name"": ""Calendar"", ""EntryID"": ""work"", ""DefaultItemType"": 1, ""Items"": [
      { ""Subject"": ""Standup"", ""Location"": ""Room 4"", ""Start"": ""2024-05-06T09:00:00"", ""End"": ""2024-05-06T09:15:00"", ""Categories"": ""Meetings"", ""GlobalAppointmentID"": ""a1"" },
      { ""Subject"": ""standup"", ""Start"": ""2024-05-06T17:00:00"", ""End"": ""2024-05-06T17:15:00"", ""Categories"": ""Travel, Meetings"", ""GlobalAppointmentID"": ""a2"" },
      { ""Subject"": ""Review"", ""Start"": ""2024-05-07T09:00:00"", ""End"": ""2024-05-07T10:00:00"", ""GlobalAppointmentID"": ""a3"" } ] },
    { ""Name"": ""Inbox"", ""EntryID"": ""inbox"" },
    { ""Name"": ""Private"", ""EntryID"": ""private"", ""DefaultItemType"": 1, ""Items"": [
      { ""Subject"": ""Holiday"", ""Start"": ""2024-05-06T00:00:00"", ""End"": ""2024-05-07T00:00:00"", ""AllDayEvent"": true, ""GlobalAppointmentID"": ""p1"" },
      { ""Subject"": ""Late call"", ""Start"": ""2024-05-05T23:00:00"", ""End"": ""2024-05-06T01:00:00"", ""Categories"": ""Unknown"", ""GlobalAppointmentID"": ""p2"" } ] } ] } ] }";

        private static readonly DateTime Day = new DateTime(2024, 5, 6);

        private readonly string _folder = Path.Combine(Path.GetTempPath(), "outlook-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The OutlookCalendarId values match the EntryID values of the two calendar folders in the
        /// JSON.
        /// </summary>
        private readonly List<OutlookCalendar> _calendars = new List<OutlookCalendar>
        {
            new OutlookCalendar { Name = "Calendar", OutlookCalendarId = "work", Color = 0x333333 },
            new OutlookCalendar { Name = "Private", OutlookCalendarId = "private", Color = 0x993333 },
        };

        public OutlookCalendarTests()
        {
            // Loads the DesktopPrograms assembly by name before any test runs.
            Assembly.Load(new AssemblyName("DesktopPrograms"));
            Directory.CreateDirectory(_folder);
            File.WriteAllText(Path.Combine(_folder, "Outlook.Application.json"), Outlook);
            Environment.SetEnvironmentVariable("CYVETOR_STANDINS", _folder);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("CYVETOR_STANDINS", null);
            Directory.Delete(_folder, true);
        }

        [Fact]
        public async Task DayViewLoaderReadsTheChosenCalendarsGroupedByCategory()
        {
            var container = PluginHostFixture.Load(null, typeof(OutlookCalendarLoaderPlugin).Assembly);
            var timeline = (OutlookCalendarTimeline)container.GetInstance<ITimelineFactory>().Create(Timeline.CurrentSchemaVersion, OutlookCalendarTimeline.TimelineTypeName);
            timeline.OutlookCalendars = _calendars;
            timeline.UseCategories = true;
            var result = await LoadDay(container, timeline);

            Assert.Null(result.Item2);
            // Sorted by start time and then by name, because Holiday and Late call both start at
            // Day.
            var activities = result.Item1.Activities.OrderBy(a => a.StartTime).ThenBy(a => a.DisplayName).ToList();
            // A location is added to the subject in brackets; category "Unknown" and an
            // appointment with no categories both fall back to the calendar's group, "Private".
            Assert.Equal(new[] { "Holiday", "Late call", "Standup [Room 4]", "standup" }, activities.Select(a => a.DisplayName));
            // With categories listed as "Travel, Meetings" the group is Travel, the first category
            // in the list.
            Assert.Equal(new[] { "Private", "Private", "Meetings", "Travel" }, activities.Select(a => a.Group.DisplayName));
            // The category color 4 in the JSON must come out as 0x00C800 on the Meetings group.
            Assert.Equal(0x00C800, activities[2].Group.Color);
            Assert.Equal(new[] { Day, Day, Day.AddHours(9), Day.AddHours(17) }, activities.Select(a => a.StartTime));
            // Late call ran from 23:00 the day before; its start is cut to Day but its end of
            // 01:00 is kept.
            Assert.Equal(new[] { Day.AddDays(1), Day.AddHours(1), Day.AddHours(9.25), Day.AddHours(17.25) }, activities.Select(a => a.EndTime));
            Assert.All(activities, a => Assert.IsType<SingleGroupActivity>(a));
        }

        [Fact]
        public void WithoutCategoriesTheSubjectIsTheGroupWhateverItsCase()
        {
            var activities = GetEvents(false);

            var standups = activities.Where(a => a.SourceId == "a1" || a.SourceId == "a2").ToList();
            Assert.Equal(2, standups.Count);
            // "Standup" and "standup" differ only in case, yet they get one shared group object.
            Assert.Same(standups[0].Group, standups[1].Group);
            // Without categories each subject names its own group; the shared group is named
            // "standup".
            Assert.Equal(new[] { "Holiday", "Late call", "standup" }, activities.Select(a => a.Group.DisplayName).Distinct().OrderBy(n => n));
        }

        [Fact]
        public void CalendarFoldersAreListedWithTheirPaths()
        {
            var folders = OutlookCalendarImporter.GetAllCalendarFolders();

            // Inbox has no DefaultItemType of 1 and is left out; names are the folder path below
            // the store, joined with a backslash.
            Assert.Equal(new[] { @"me\Calendar", @"me\Private" }, folders.Select(f => f.Name));
            Assert.Equal(new[] { "work", "private" }, folders.Select(f => f.Id));
        }

        [Fact]
        public async Task WhenOutlookIsNotRunningTheLoaderReportsIt()
        {
            // Points the variable at a folder that does not exist, which makes the loader report
            // that Outlook.Application is not running.
            Environment.SetEnvironmentVariable("CYVETOR_STANDINS", Path.Combine(_folder, "none"));
            var container = PluginHostFixture.Load(null, typeof(OutlookCalendarLoaderPlugin).Assembly);
            var timeline = (OutlookCalendarTimeline)container.GetInstance<ITimelineFactory>().Create(Timeline.CurrentSchemaVersion, OutlookCalendarTimeline.TimelineTypeName);
            timeline.OutlookCalendars = _calendars;

            var result = await LoadDay(container, timeline);

            // The timeline's entry in the results is null, and the error reaches the callback
            // instead.
            Assert.Null(result.Item1);
            Assert.Contains("Outlook.Application is not running", result.Item2.GetBaseException().Message);
        }

        [Fact]
        public void GetGroupTakesTheFirstKnownCategoryElseTheDefaultGroup()
        {
            var groups = new OutlookGroups();
            // With no default group set yet, a name that is not found throws.
            Assert.Throws<Exception>(() => groups.GetGroup("Meetings"));
            groups.Add(new Group { DisplayName = "Meetings" });
            groups.SetDefaultGroup(new Group { DisplayName = "Calendar" });
            // A second SetDefaultGroup replaces the first, so only Meetings and Private are
            // listed.
            groups.SetDefaultGroup(new Group { DisplayName = "Private" });

            Assert.Equal(new[] { "Meetings", "Private" }, groups.Select(g => g.DisplayName));
            // Only the first name in the list is looked up, after trimming; the following names do
            // not matter.
            Assert.Equal("Meetings", groups.GetGroup(" Meetings , Travel").DisplayName);
            // Travel is unknown here, so the default group wins even though Meetings is known.
            Assert.Equal("Private", groups.GetGroup("Travel, Meetings").DisplayName);
            Assert.Equal("Private", groups.GetGroup("").DisplayName);
        }

        private Activity[] GetEvents(bool useCategories)
        {
            // Calls the importer directly for Day with a zero time shift, passing factories for
            // its groups and activities.
            return OutlookCalendarImporter.GetEvents(_calendars, useCategories, () => new Group(), () => new SingleGroupActivity(), Day, Day.AddDays(1), TimeSpan.Zero);
        }

        private static async Task<Tuple<DayViewLoadResult, Exception>> LoadDay(Oblatix.CyveTor.Shared.Ioc.ServiceContainer container, Timeline timeline)
        {
            var completion = new TaskCompletionSource<Tuple<DayViewLoadResult, Exception>>();
            container.GetInstance<SourceTypeRegistry>().DayViewLoaders[OutlookCalendarLoaderPlugin.SourceTypeName].BeginLoad(
                new Dictionary<Timeline, object> { { timeline, null } }, Day, Day.AddDays(1),
                (results, exception) => completion.TrySetResult(Tuple.Create(results.Values.Single(), exception)));
            return await completion.Task.WaitAsync(TimeSpan.FromMinutes(1));
        }
    }
}
