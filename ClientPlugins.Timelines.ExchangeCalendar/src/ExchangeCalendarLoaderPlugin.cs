/*
 * Wires the Exchange calendar source into the client when the plugin is constructed. The
 * constructor sets the legacy service address from the global settings, registers the three Office
 * 365 services, and builds the day view loader and the activity fetcher. It then registers the
 * timeline type with its timeline and entity factories, plus the source type with its add-timeline
 * view model factory, loader and fetcher. The timeline type and source type take delegates, so
 * their display texts are translated when asked for, not at registration.
 */
using ClientPlugins.Timelines.ExchangeCalendar.Wizard;
using Oblatix.CyveTor.Client;
using Oblatix.CyveTor.Client.ActivityTimelines;
using Oblatix.CyveTor.Common;
using Oblatix.CyveTor.Common.Servers.Repositories;
using Oblatix.CyveTor.Plugins;
using Oblatix.CyveTor.Plugins.Activities;
using Oblatix.CyveTor.Plugins.Timelines;
using Oblatix.CyveTor.Shared.Ioc;
using Oblatix.CyveTor.Shared.ObjectBuilding;
using Oblatix.CyveTor.Shared.Plugins;
using Oblatix.CyveTor.Shared.Plugins.ServiceProviders.Manager;
using Microsoft.Identity.Client;
using Oblatix.CyveTor.Client.Views;
using Oblatix.CyveTor.Client.Plugins;
using Oblatix.CyveTor.Shared.AppSettings;

namespace ClientPlugins.Timelines.ExchangeCalendar 
{ 
	[Plugin]
	public class ExchangeCalendarLoaderPlugin
	{
		private readonly ITranslator _translator;

        const string PluginNameKey = "CyveTor.Plugin.ExchangeCalendar.Name";

		public ExchangeCalendarLoaderPlugin(IServiceLocator serviceLocator, ITranslator translator, 
			ITimelineTypeRegistry timelineTypeRegistry, ISourceTypeRegistry sourceTypeRegistry, IObjectBuilder objectBuilder, 
			PluginContext pluginContext, IServiceRegistry serviceRegistry)
		{
			_translator = translator;
            // The settings snapshot is read once here. If the address setting is absent, the
            // legacy default address is used.
            LegacyApi.ExchangeCalendarService.Address = serviceLocator.GetInstance<GlobalAppSettings>().GetSnapshot().GetOrDefault(LegacyApi.ExchangeCalendarService.AddressSettingKey, LegacyApi.ExchangeCalendarService.DefaultAddress);

            // These registrations come before the loader and fetcher are built, since both take
            // Office365Credentials and Office365CalendarService as constructor parameters.
            serviceRegistry.RegisterInstance<Office365Authentication>();
            serviceRegistry.RegisterInstance<Office365Credentials>();
            serviceRegistry.RegisterInstance<Office365CalendarService>();

            var dayViewLoader = objectBuilder.Build<ExchangeCalendarDayViewLoader>();

            var timelineType = new TimelineType(pluginContext.Spec, ExchangeCalendarLoaderPluginConstants.TimelineTypeName,
                () => _translator.GetTranslation("CyveTor.Plugin.ExchangeCalendar.TimelineType.Name")).
                WithAllowMultipleInstances(true);

            timelineTypeRegistry.RegisterTimeline(timelineType);
            // Each new timeline of this type is an ExchangeCalendarTimeline, whose default display
            // name is taken from its timeline type.
            timelineTypeRegistry.RegisterTimelineFactory(
                ExchangeCalendarLoaderPluginConstants.TimelineTypeName,
                () => new ExchangeCalendarTimeline(timelineType,
                    "CyveTor.Plugin.ExchangeCalendar.TimelineType.Name",
                    "CyveTor.Plugin.ExchangeCalendar.GenericTypeName", u => u.TimelineType.GetDefaultDisplayName())
                );
            timelineTypeRegistry.RegisterTimelineEntityFactory(
                ExchangeCalendarLoaderPluginConstants.TimelineTypeName,
                () => new SingleGroupActivity(null));

            sourceTypeRegistry.RegisterDayViewLoader(
                ExchangeCalendarLoaderPluginConstants.SourceTypeName,
                dayViewLoader);

            // The locator method is passed as a delegate, so the locator is asked each time a view
            // model is needed rather than once at registration.
            sourceTypeRegistry.RegisterAddTimelineViewModelFactory(ExchangeCalendarLoaderPluginConstants.SourceTypeName, serviceLocator.GetInstance<AddExchangeCalendarSourceTimelineViewModel>);

            sourceTypeRegistry.RegisterSourceType(new SourceType(ExchangeCalendarLoaderPluginConstants.SourceTypeName,
                () => _translator.GetTranslation("CyveTor.Plugin.ExchangeCalendar.ExchangeCalendarSourceType.Name"), 8).
                WithHelpTopic(WebTopics.HelpAddExchangeTimeline).
                WithIcon32Path("Plugins/Timelines/ExchangeCalendar/ExchangeCalendar32.png").
                WithGetDescription(() => _translator.GetTranslation("CyveTor.Plugin.ExchangeCalendar.Description")));

            sourceTypeRegistry.RegisterActivityFetcher(ExchangeCalendarLoaderPluginConstants.SourceTypeName,
                objectBuilder.Build<ExchangeCalendarActivityFetcher>());
        }
	}

    /// <summary>
    /// The source registrations and the timeline type registrations are keyed by the same string,
    /// held in both constants.
    /// </summary>
    public class ExchangeCalendarLoaderPluginConstants
    {
        public const string SourceTypeName = "CyveTor/ExchangeCalendar";
        public const string TimelineTypeName = "CyveTor/ExchangeCalendar";
    }
}
