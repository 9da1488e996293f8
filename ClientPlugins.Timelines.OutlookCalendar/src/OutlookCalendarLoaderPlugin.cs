/*
 * Registers the Outlook calendar plugin once, when it is constructed. It adds the timeline type
 * and a factory for OutlookCalendarTimeline, a SingleGroupActivity entity factory, the day view
 * loader, the add-timeline view model factory, the source type metadata and the activity fetcher.
 * Every registration uses the TimelineTypeName key.
 */
using Oblatix.CyveTor.Client.ActivityTimelines;
using Oblatix.CyveTor.Plugins;
using Oblatix.CyveTor.Plugins.Activities;
using Oblatix.CyveTor.Plugins.Timelines;
using Oblatix.CyveTor.Shared.Ioc;
using Oblatix.CyveTor.Shared.ObjectBuilding;
using Oblatix.CyveTor.Shared.Plugins;
using Oblatix.CyveTor.Shared.Plugins.ServiceProviders.Manager;
using Oblatix.CyveTor.Common;
using ClientPlugins.Timelines.OutlookCalendar.Wizard;

namespace ClientPlugins.Timelines.OutlookCalendar
{
    [Plugin]
    public class OutlookCalendarLoaderPlugin
    {
        /// <summary>
        /// Kept for the lambdas below, so display names and descriptions are translated when they
        /// are requested, not at registration.
        /// </summary>
        private readonly ITranslator translator;
        /// <summary>
        /// SourceTypeName has the same value as TimelineTypeName; the source type registered below
        /// uses TimelineTypeName.
        /// </summary>
        public const string SourceTypeName = "CyveTor/OutlookCalendar";
        public const string TimelineTypeName = "CyveTor/OutlookCalendar";
        private const string TimelineTypeDisplayName = "CyveTor.Plugin.OutlookCalendar.Name";

        public OutlookCalendarLoaderPlugin(IServiceLocator serviceLocator, ITranslator translator, ITimelineTypeRegistry timelineTypeRegistry, ISourceTypeRegistry sourceTypeRegistry, IObjectBuilder objectBuilder, PluginContext pluginContext)
        {
            this.translator = translator;

            // A single day view loader is built here and registered for this type.
            var dayViewLoader = objectBuilder.Build<OutlookCalendarDayViewLoader>();


            // WithAllowMultipleInstances(true) is applied to the type before it is registered.
            var timelineType = new TimelineType(pluginContext.Spec, TimelineTypeName, () => this.translator.GetTranslation(TimelineTypeDisplayName))
                .WithAllowMultipleInstances(true);

            timelineTypeRegistry.RegisterTimeline(timelineType);
            // Each call of the factory creates a new timeline that shares this one timelineType
            // instance, with "CyveTor/OutlookCalendarTimeline" as its generic type name and the
            // type's translated name as its default display name.
            timelineTypeRegistry.RegisterTimelineFactory<OutlookCalendarTimeline>(TimelineTypeName, () => new OutlookCalendarTimeline(timelineType, TimelineTypeName, "CyveTor/OutlookCalendarTimeline", timeline => timeline.TimelineType.GetDefaultDisplayName()));

            //single group activities
            timelineTypeRegistry.RegisterTimelineEntityFactory<SingleGroupActivity>(TimelineTypeName, () => new SingleGroupActivity());
            //register dayview loader
            sourceTypeRegistry.RegisterDayViewLoader(TimelineTypeName, dayViewLoader);


            // The method group is passed as a delegate, so the service locator is asked for a view
            // model each time the factory runs.
            sourceTypeRegistry.RegisterAddTimelineViewModelFactory(TimelineTypeName, serviceLocator.GetInstance<AddOutlookCalendarSourceTimelineViewModel>);

            sourceTypeRegistry.RegisterSourceType(new SourceType(TimelineTypeName, () => this.translator.GetTranslation("CyveTor.Plugin.OutlookCalendar.ShortName")).WithHelpTopic(WebTopics.HelpAddOutlookTimeline).WithIcon32Path("icon.png").WithGetDescription(() => translator.GetTranslation("CyveTor.Plugin.OutlookCalendar.Description")));
            sourceTypeRegistry.RegisterActivityFetcher(TimelineTypeName, objectBuilder.Build<OutlookCalendarActivityFetcher>());
        }
    }
}
