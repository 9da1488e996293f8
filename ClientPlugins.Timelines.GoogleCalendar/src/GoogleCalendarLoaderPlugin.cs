/*
 * Sets up the Google Calendar timeline plugin entirely in its constructor. It first registers the
 * calendar service and importer. It then registers one timeline type with its factories, a
 * day-view loader, an add-timeline view model factory, a source type and an activity fetcher. The
 * source and timeline type names are the same string, so every registry entry here is keyed by
 * that one value.
 */
using ClientPlugins.Timelines.GoogleCalendar.Wizard;
using Oblatix.CyveTor.Client.ActivityTimelines;
using Oblatix.CyveTor.Client.Plugins;
using Oblatix.CyveTor.Client.Views;
using Oblatix.CyveTor.Client.Views.DayView;
using Oblatix.CyveTor.Common;
using Oblatix.CyveTor.Plugins;
using Oblatix.CyveTor.Plugins.Activities;
using Oblatix.CyveTor.Plugins.Timelines;
using Oblatix.CyveTor.Shared.AppSettings;
using Oblatix.CyveTor.Shared.Ioc;
using Oblatix.CyveTor.Shared.ObjectBuilding;
using Oblatix.CyveTor.Shared.Plugins;
using Oblatix.CyveTor.Shared.Plugins.ServiceProviders.Manager;

namespace ClientPlugins.Timelines.GoogleCalendar;

[Plugin]
public class GoogleCalendarLoaderPlugin
{
    private const string PluginNameKey = "CyveTor.Plugin.GoogleCalendar.Name";
    public const string SourceTypeName = "CyveTor/GoogleCalendar";
    public const string TimelineTypeName = "CyveTor/GoogleCalendar";

    public GoogleCalendarLoaderPlugin(IServiceLocator serviceLocator,
        ITranslator translator,
        ITimelineTypeRegistry timelineTypeRegistry,
        ISourceTypeRegistry sourceTypeRegistry,
        IObjectBuilder objectBuilder,
        PluginContext pluginContext,
        IServiceRegistry serviceRegistry)
    {
        // These local functions are passed on as delegates, so the translation is looked up each
        // time a display name is asked for, not once at load.
        string GetTimeLineDisplayName()
        {
            return translator.GetTranslation(PluginNameKey);
        }

        string GetTimelineDefaultDisplayName(Timeline timeline)
        {
            return timeline.TimelineType.GetDefaultDisplayName();
        }

        string GetDescription()
        {
            return translator.GetTranslation("CyveTor.Plugin.GoogleCalendar.Description");
        }

        // The service and importer go into the registry before the loader and fetcher are built
        // below.
        serviceRegistry.RegisterInstance(new GoogleCalendarService(pluginContext.ContentDir, serviceLocator.GetInstance<GlobalAppSettings>()));
        serviceRegistry.RegisterInstance<GoogleCalendarImporter>();

        var dayViewLoader = objectBuilder.Build<GoogleCalendarDayViewLoader>();

        var timelineType =
            new TimelineType(
                pluginContext.Spec,
                GoogleCalendarLoaderPlugin.TimelineTypeName,
                GetTimeLineDisplayName).WithAllowMultipleInstances();
        timelineTypeRegistry.RegisterTimeline(timelineType);
        // Each call creates a new timeline that shares the single timelineType instance created
        // above.
        timelineTypeRegistry.RegisterTimelineFactory(
            GoogleCalendarLoaderPlugin.TimelineTypeName,
            () => new GoogleCalendarTimeline(
                timelineType,
                "Google Calendar",
                "GoogleCalendar",
                x => GetTimelineDefaultDisplayName(x)));
        // SingleGroupActivity entities for this timeline type are created with a null constructor
        // argument.
        timelineTypeRegistry.RegisterTimelineEntityFactory<SingleGroupActivity>(
            GoogleCalendarLoaderPlugin.TimelineTypeName,
            () => new SingleGroupActivity(null));

        sourceTypeRegistry.RegisterDayViewLoader(GoogleCalendarLoaderPlugin.SourceTypeName, dayViewLoader);
        // Passing the method group defers resolution, so a view model is requested from the
        // locator each time the factory runs.
        sourceTypeRegistry.RegisterAddTimelineViewModelFactory(
            GoogleCalendarLoaderPlugin.TimelineTypeName,
            serviceLocator.GetInstance<AddGoogleCalendarTimelineViewModel>);
        sourceTypeRegistry.RegisterSourceType(
                new SourceType(GoogleCalendarLoaderPlugin.SourceTypeName, GetTimeLineDisplayName, 0)
                    .WithHelpTopic(WebTopics.HelpAddGoogleTimeline)
                    .WithIcon32Path("icons\\calendar.png")
                    .WithGetDescription(GetDescription))
            ;
        // The fetcher is built once here and registered for this timeline type.
        sourceTypeRegistry.RegisterActivityFetcher(GoogleCalendarLoaderPlugin.TimelineTypeName,
            objectBuilder.Build<GoogleCalendarActivityFetcher>());
    }
}
