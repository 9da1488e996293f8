/*
 * Builds the client's service container for a data directory, loads the listed plug-in assemblies
 * into it and runs one command given on the command line. Main removes an optional --data-dir
 * pair, creates the settings and container, loads the plug-ins, then picks the command by its
 * first argument and its argument count. The day, updates and search commands read a timeline
 * description from JSON and hand it to the loader, updater or fetcher that SourceTypeRegistry
 * holds for its source type, printing the activities through PrintActivities. The exit code is 0
 * on success, 1 on a reported error and 2 on bad usage.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Autofac;
using CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Oblatix.CyveTor.Client;
using Oblatix.CyveTor.Client.ActivityTimelines;
using Oblatix.CyveTor.Client.Main.Plugins;
using Oblatix.CyveTor.Client.Plugins;
using Oblatix.CyveTor.Client.Views.DayView;
using Oblatix.CyveTor.Common.TagSources;
using Oblatix.CyveTor.Common.Win32.Processes;
using Oblatix.CyveTor.Common.Servers.Repositories;
using Oblatix.CyveTor.Plugins.Activities;
using Oblatix.CyveTor.Plugins.Timelines;
using Oblatix.CyveTor.Shared.AppSettings;
using Oblatix.CyveTor.Shared.DayStartShift;
using Oblatix.CyveTor.Shared.Ioc;
using Oblatix.CyveTor.Shared.Plugins;

// The short host of the plug-ins: it does the client window's part (which is WPF and does not run here) and no more.
// Usage: PluginHost [--data-dir D] plugins | day <timeline.json> <yyyy-MM-dd> | search <timeline.json> <from> <to> [query]
//        | updates <timeline.json> <yyyy-MM-dd> <timestamp> | tags | document <process name> <window title> [process id] [exe path]
//        | protect <password>
public static class Program
{
    /// <summary>
    /// These names are loaded at startup for PluginLoader and again by the tags command. Loading
    /// happens before Main's try block, so a name that cannot be loaded is not reported with exit
    /// code 1.
    /// </summary>
    public static readonly string[] PluginAssemblies =
    {
        "CommonPlugins.Core",
        "ClientPlugins.Core",
        "ClientPlugins.Timelines.WebSource",
        "ClientPlugins.Timelines.OutlookCalendar",
        "ClientPlugins.Timelines.CyveTorDatabase",
        "ClientPlugins.Timelines.CyveTorSqLiteDatabase",
        "Oblatix.CyveTor.Common.TagSources.LocalTagTimeline",
        "Oblatix.CyveTor.Common.Servers.ServerTags",
        "ClientPlugins.Timelines.GoogleCalendar",
        "Plugins.Acrobat",
        "Plugins.AutoCAD",
        "Plugins.BluebeamRevu",
        "Plugins.CustomTitle",
        "Plugins.AutoDeskInventor",
        "Plugins.RobotStructuralAnalysis",
        "Plugins.Visio",
        "ClientPlugins.Timelines.ExchangeCalendar",
    };

    public static async Task<int> Main(string[] args)
    {
        // The list is a copy, so the --data-dir pair can be removed and the command's arguments
        // keep fixed positions. For example, "day t.json D2 --data-dir X" becomes ["day",
        // "t.json", "D2"].
        var arguments = args.ToList();
        var dataDirectory = Directory.GetCurrentDirectory();
        // Only the first --data-dir counts. A trailing --data-dir with no value stays in the list,
        // so no command matches its argument count and usage is printed.
        var dataDirIndex = arguments.IndexOf("--data-dir");
        if (dataDirIndex >= 0 && dataDirIndex + 1 < arguments.Count)
        {
            dataDirectory = Path.GetFullPath(arguments[dataDirIndex + 1]);
            arguments.RemoveRange(dataDirIndex, 2);
        }

        var settings = new GlobalAppSettings(dataDirectory, null);
        var container = ClientServices.CreateContainer(settings);
        Assembly.Load(new AssemblyName("DesktopPrograms"));
        // Plug-ins get the folder "Plugins" inside the data directory.
        new PluginLoader(container, Path.Combine(dataDirectory, "Plugins")).Load(PluginAssemblies.Select(name => Assembly.Load(new AssemblyName(name))));

        try
        {
            // Each case needs its exact argument count. A known command with the wrong count, or
            // no argument at all (FirstOrDefault gives null), falls to the usage text and exit
            // code 2.
            switch (arguments.FirstOrDefault())
            {
                case "plugins" when arguments.Count == 1:
                    PrintPlugins(container);
                    return 0;
                case "day" when arguments.Count == 3:
                    // Bad JSON, a missing file or a date not in yyyy-MM-dd form throws here and
                    // ends in Main's catch with exit code 1.
                    return await PrintDay(container, settings, ReadTimeline(container, arguments[1]), ParseDate(arguments[2]));
                case "protect" when arguments.Count == 2:
                    Console.WriteLine(container.GetInstance<IPE>().E(arguments[1]));
                    return 0;
                case "search" when arguments.Count == 4 || arguments.Count == 5:
                    // The query is optional: with four arguments, ElementAtOrDefault(4) passes
                    // null.
                    return Search(container, ReadTimeline(container, arguments[1]), ParseDate(arguments[2]), ParseDate(arguments[3]), arguments.ElementAtOrDefault(4));
                case "updates" when arguments.Count == 4:
                    // A timestamp that is not an integer throws a FormatException, giving exit
                    // code 1.
                    return await PrintUpdates(container, settings, ReadTimeline(container, arguments[1]), ParseDate(arguments[2]), int.Parse(arguments[3], CultureInfo.InvariantCulture));
                case "tags" when arguments.Count == 1:
                    return await PrintTags(container);
                case "document" when arguments.Count >= 3 && arguments.Count <= 5:
                    // The process id is parsed only when a fourth argument is given, and the exe
                    // path defaults to an empty string. For example, "document notepad Title 42"
                    // gives id 42 and path "".
                    PrintDocument(container, new ApplicationInfo(new ProcessInfo(arguments[1], arguments.Count > 3 ? int.Parse(arguments[3]) : null, arguments.ElementAtOrDefault(4) ?? string.Empty), arguments[2]));
                    return 0;
                default:
                    Console.Error.WriteLine("usage: PluginHost [--data-dir D] plugins | day <timeline.json> <yyyy-MM-dd> | search <timeline.json> <from> <to> [query] | updates <timeline.json> <yyyy-MM-dd> <timestamp> | tags | document <process name> <window title> [process id] [exe path] | protect <password>");
                    return 2;
            }
        }
        catch (Exception exception)
        {
            // GetBaseException prints the innermost cause, so an error wrapped by another
            // exception still shows its own message.
            Console.Error.WriteLine($"ERROR: {exception.GetBaseException().Message}");
            return 1;
        }
    }

    private static void PrintPlugins(ServiceContainer container)
    {
        var timelineTypes = container.GetInstance<TimelineTypeRegistry>();
        Console.WriteLine("Timeline types:");
        foreach (var type in timelineTypes.TimelineTypes)
        {
            Console.WriteLine($"  {type.Name} \"{type.GetDefaultDisplayName()}\" ({type.Spec}) multipleGroups={type.ActivityCanHaveMultipleGroups} dragDropSource={type.IsDragDropSource} editable={type.IsEditable} multipleInstances={type.AllowMultipleInstances}");
            Console.WriteLine($"    entities: {string.Join(", ", timelineTypes.GetEntityTypes(type.Name).Select(t => t.Name))}");
        }

        var sourceTypes = container.GetInstance<SourceTypeRegistry>();
        Console.WriteLine("Source types:");
        foreach (var type in sourceTypes.SourceTypes)
        {
            Console.WriteLine($"  {type.Name} \"{type.GetDisplayName()}\" priority={type.Priority} icon={type.Icon32Path} help={type.HelpTopic}");
            Console.WriteLine($"    loader={Describe(sourceTypes.DayViewLoaders, type.Name)} updater={Describe(sourceTypes.DayViewUpdaters, type.Name)} fetcher={Describe(sourceTypes.ActivityFetchers, type.Name)} wizard={sourceTypes.AddTimelineViewModelFactories.ContainsKey(type.Name)}");
        }

        var commands = container.GetInstance<DayCommandRegistry>();
        Console.WriteLine("Day commands:");
        // Every enum value is printed, so a location with no commands shows an empty list.
        foreach (TimelineCommandLocation location in Enum.GetValues(typeof(TimelineCommandLocation)))
        {
            Console.WriteLine($"  {location}: {string.Join(", ", commands.GetCommands(location).Select(c => c.Name))}");
        }

        Console.WriteLine("Day toolbar:");
        foreach (var item in container.GetInstance<DayToolbarRegistry>().GetItems())
        {
            // Item1 is the place of the toolbar item; when it is null, the " in" part is left out.
            Console.WriteLine($"  {item.Item2.Name}{(item.Item1 == null ? "" : $" in {item.Item1}")}");
        }

        Console.WriteLine("Document retrievers:");
        foreach (var retreiver in GetDocumentRetreivers(container))
        {
            Console.WriteLine($"  {retreiver.GetType().FullName} ({retreiver.GetType().GetCustomAttribute<DocumentRetreiverAttribute>()?.DocumentCacheOption})");
        }
    }

    private static IEnumerable<IDocumentRetreiver> GetDocumentRetreivers(ServiceContainer container)
    {
        // Retrievers without the attribute sort as call order 0. OrderBy is stable, so equal
        // orders keep the container's order.
        return container.Container.Resolve<IEnumerable<IDocumentRetreiver>>().OrderBy(r => r.GetType().GetCustomAttribute<DocumentRetreiverAttribute>()?.CallOrder ?? 0);
    }

    // Asks the retrievers in their call order, as the client does for the application in the foreground; the first document found is the one.
    private static void PrintDocument(ServiceContainer container, ApplicationInfo application)
    {
        foreach (var retreiver in GetDocumentRetreivers(container))
        {
            DocumentInfo document;
            try
            {
                // An exception from one retriever is printed and the next retriever is asked, so
                // one failing plug-in does not hide the others.
                document = retreiver.GetDocument(application);
            }
            catch (Exception exception)
            {
                // The innermost message is added only when the exception wraps another one.
                Console.Error.WriteLine($"{retreiver.GetType().Name}: {exception.Message}{(exception.InnerException == null ? "" : " " + exception.GetBaseException().Message)}");
                continue;
            }

            if (document != null)
            {
                // Title falls back to Name when the retriever sets no title.
                Console.WriteLine($"document: {document.Title ?? document.Name} | path: {document.Path} | program: {document.Application} ({retreiver.GetType().Name})");
                return;
            }
        }

        // Reached when every retriever returned null or threw.
        Console.WriteLine("document: none");
    }

    private static string Describe<T>(IReadOnlyDictionary<string, T> registrations, string sourceTypeName)
    {
        // Prints the class name of the registration, or "-" when the source type has none.
        return registrations.TryGetValue(sourceTypeName, out var registration) ? registration.GetType().Name : "-";
    }

    private static async Task<int> PrintDay(ServiceContainer container, GlobalAppSettings settings, Timeline timeline, DateTime date)
    {
        // The indexer throws when no loader is registered for the timeline's source type, giving
        // exit code 1.
        var loader = container.GetInstance<SourceTypeRegistry>().DayViewLoaders[timeline.SourceTypeName];
        var dayStartShift = settings.GetSnapshot().GetDayStartShiftAsTimeSpan();
        var completion = new TaskCompletionSource<Tuple<DayViewLoadResult, Exception>>();

        // The callback-based load becomes an awaitable task through the TaskCompletionSource. The
        // day runs from date plus the day-start shift to the next date plus the shift; with a
        // 4-hour shift, that is 04:00 to 04:00 the next day. Only the single timeline's result is
        // kept, and TrySetResult ignores any later call.
        loader.BeginLoad(new Dictionary<Timeline, object> { { timeline, null } }, date + dayStartShift, date.AddDays(1) + dayStartShift,
            (results, exception) => completion.TrySetResult(Tuple.Create(results.Values.FirstOrDefault(), exception)));

        // A source that never calls back ends after one minute with a TimeoutException, which Main
        // reports with exit code 1.
        var (result, error) = await completion.Task.WaitAsync(TimeSpan.FromMinutes(1));
        if (error != null)
        {
            Console.Error.WriteLine($"ERROR: {error.GetBaseException().Message}");
            return 1;
        }

        Console.WriteLine($"{timeline.DisplayName} {date:yyyy-MM-dd} (timestamp {result.Timestamp ?? "-"})");
        foreach (var folder in result.Folders)
        {
            Console.WriteLine($"  folder {folder.DisplayName} key={folder.Key}");
        }

        PrintActivities(result.Activities.OrderBy(a => a.StartTime));
        return 0;
    }

    private static async Task<int> PrintUpdates(ServiceContainer container, GlobalAppSettings settings, Timeline timeline, DateTime date, int timestamp)
    {
        var updater = container.GetInstance<SourceTypeRegistry>().DayViewUpdaters[timeline.SourceTypeName];
        var dayStartShift = settings.GetSnapshot().GetDayStartShiftAsTimeSpan();
        var completion = new TaskCompletionSource<Tuple<DayViewUpdateResult, Exception>>();

        // The second callback counts as failure. Its result is dropped and, when it brings no
        // exception, an InvalidOperationException takes its place, so the command ends with exit
        // code 1.
        updater.BeginGetUpdates(new Dictionary<Timeline, object> { { timeline, timestamp } }, date + dayStartShift, date.AddDays(1) + dayStartShift,
            (results, exception) => completion.TrySetResult(Tuple.Create(results.Values.FirstOrDefault(), exception)),
            (results, exception) => completion.TrySetResult(Tuple.Create((DayViewUpdateResult)null, exception ?? new InvalidOperationException("The source loaded the day anew."))));

        var (result, error) = await completion.Task.WaitAsync(TimeSpan.FromMinutes(1));
        if (error != null)
        {
            Console.Error.WriteLine($"ERROR: {error.GetBaseException().Message}");
            return 1;
        }

        Console.WriteLine($"{timeline.DisplayName} changes after timestamp {timestamp} (timestamp {result.Timestamp ?? "-"})");
        PrintActivities(result.UpdatedActivities.OrderBy(a => a.StartTime));
        // Updated group lists are only counted, not named.
        Console.WriteLine($"  updated groups: {string.Join(", ", result.UpdatedGroups.Select(g => g.DisplayName))}; group lists: {result.UpdatedGroupLists.Length}; folders: {string.Join(", ", result.UpdatedFolders.Select(f => f.DisplayName))}");
        Console.WriteLine($"  deleted activities: {string.Join(", ", result.DeletedActivityIds)}; groups: {string.Join(", ", result.DeletedGroupIds)}; group lists: {string.Join(", ", result.DeletedGroupListIds)}; folders: {string.Join(", ", result.DeletedFolderIds)}");
        return 0;
    }

    private static int Search(ServiceContainer container, Timeline timeline, DateTime from, DateTime to, string query)
    {
        var fetcher = container.GetInstance<SourceTypeRegistry>().ActivityFetchers[timeline.SourceTypeName];
        // Unlike day and updates, the settings' day-start shift is not added here; the dates pass
        // through FromUnshiftedDateTime instead. Errors thrown while the activities are enumerated
        // reach Main's catch.
        PrintActivities(fetcher.Enumerate(timeline, from.FromUnshiftedDateTime(), to.FromUnshiftedDateTime(), query, true));
        return 0;
    }

    private static async Task<int> PrintTags(ServiceContainer container)
    {
        var tagSourceService = container.GetInstance<TagSourceService>();
        // Assembly.Load returns the assemblies already loaded at startup, so the same plug-ins
        // provide the tag sources.
        tagSourceService.Start(PluginAssemblies.Select(name => Assembly.Load(new AssemblyName(name))));
        var instances = tagSourceService.GetTagSourceInstances();
        try
        {
            // All instances that have a tag source refresh at once under a one-minute limit. A
            // failure or timeout is printed but not fatal, so the caches are still printed and the
            // command returns 0.
            await Task.WhenAll(instances.Where(i => i.TagSource != null).Select(i => i.TagSource.TagSource.RefreshAsync(i.Id))).WaitAsync(TimeSpan.FromMinutes(1));
        }
        catch (Exception exception)
        {
            Console.Error.WriteLine($"ERROR: {exception.GetBaseException().Message}");
        }

        foreach (var instance in instances)
        {
            // An instance with no cache yet prints "-" as its timestamp and no items.
            var cache = container.GetInstance<TagSourceCache>().Get(instance.Id);
            Console.WriteLine($"{instance.Name} ({instance.ServiceProviderId}, {(instance.IsApprovedTagSource ? "approved" : "not approved")}) timestamp {cache?.Timestamp ?? "-"}");
            foreach (var item in cache?.Items ?? new TagSourceItem[0])
            {
                Console.WriteLine($"  {string.Join(", ", item.Tags)}{(string.IsNullOrEmpty(item.Notes) ? "" : $" ({item.Notes})")}");
            }
        }

        return 0;
    }

    private static void PrintActivities(IEnumerable<Activity> activities)
    {
        foreach (var activity in activities)
        {
            // The colour is printed as at least six hex digits, e.g. 0xFF8000 as FF8000. Several
            // groups are joined with " + ".
            var groups = string.Join(" + ", activity.Groups.Select(g => $"{g.DisplayName} #{g.Color:X6}{(g.Folder == null ? "" : $" in {g.Folder.DisplayName}")}"));
            // The end shows only the time of day, so an activity past midnight does not show its
            // end date.
            Console.WriteLine($"  {activity.StartTime:yyyy-MM-dd HH:mm}-{activity.EndTime:HH:mm} {activity.DisplayName} [{groups}]{(activity.IsActive ? "" : " inactive")}");
        }
    }

    public static Timeline ReadTimeline(ServiceContainer container, string path)
    {
        // DateParseHandling.None keeps date-like strings in the JSON as strings, so properties
        // reach the timeline exactly as written.
        var description = JsonConvert.DeserializeObject<JObject>(File.ReadAllText(path), new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
        var timeline = container.GetInstance<Oblatix.CyveTor.Common.Core.ITimelineFactory>().Create(Timeline.CurrentSchemaVersion, (string)description["TypeName"]);
        // A missing TimelineId becomes 0, and a missing TimelineKey gets a new GUID on every run.
        timeline.TimelineId = (int?)description["TimelineId"] ?? 0;
        timeline.TimelineKey = (string)description["TimelineKey"] ?? Guid.NewGuid().ToString();
        timeline.SourceTypeName = (string)description["SourceTypeName"];
        timeline.SourceAddress = (string)description["SourceAddress"];
        timeline.DisplayName = (string)description["DisplayName"];
        foreach (var property in (description["Properties"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
        {
            // Scalar JSON values are stored as plain values (a JSON integer becomes a long);
            // objects and arrays stay JSON tokens.
            timeline.Properties[property.Name] = property.Value is JValue value ? value.Value : property.Value;
        }

        return timeline;
    }

    private static DateTime ParseDate(string text)
    {
        // Only the exact form yyyy-MM-dd is accepted; the result is midnight with an unspecified
        // DateTimeKind.
        return DateTime.ParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture);
    }
}
