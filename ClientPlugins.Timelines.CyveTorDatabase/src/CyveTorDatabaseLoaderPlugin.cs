/*
 * Wires the database timeline source into the client while the plugin is being constructed. It
 * registers a reader instance, then builds one loader that both loads and updates day views, plus
 * an activity fetcher. It also registers a factory for the add-timeline wizard, and all of these
 * share one source type name. Last, it registers the source type itself with a lazily translated
 * name and description, a help topic and an icon.
 */
using Oblatix.CyveTor.Client.ActivityTimelines;
using Oblatix.CyveTor.Client.Plugins;
using Oblatix.CyveTor.Client.Views.DayView;
using Oblatix.CyveTor.Common;
using Oblatix.CyveTor.Plugins;
using Oblatix.CyveTor.Plugins.Timelines;
using Oblatix.CyveTor.Shared.Ioc;
using Oblatix.CyveTor.Shared.ObjectBuilding;
using Oblatix.CyveTor.Shared.Plugins;
using ClientPlugins.Timelines.CyveTorDatabase.Wizard;

namespace ClientPlugins.Timelines.CyveTorDatabase
{
    [Plugin]
    public class CyveTorDatabaseLoaderPlugin
    {
        public const string TranslationKeyCyveTorDatabase = "CyveTor.Plugin.CyveTorSqlCeDatabase.Name";
        /// <summary>
        /// Every registration below is filed under this key, so changing it here changes it for all
        /// of them at once.
        /// </summary>
        public const string SourceTypeName = "CyveTor/CyveTorDatabase";

        private readonly ITranslator _translator;

        public CyveTorDatabaseLoaderPlugin(
            IServiceLocator serviceLocator,
            ITranslator translator,
            ISourceTypeRegistry sourceTypeRegistry,
            IObjectBuilder objectBuilder,
            IServiceRegistry serviceRegistry)
        {
            _translator = translator;

            serviceRegistry.RegisterInstance<CyveTorDatabaseReader>();

            // Register at day view loader, activity fetcher and day view updater
            var dayViewLoader = objectBuilder.Build<CyveTorDatabaseDayViewLoader>();
            sourceTypeRegistry.RegisterDayViewLoader(SourceTypeName, dayViewLoader);
            sourceTypeRegistry.RegisterActivityFetcher(SourceTypeName, objectBuilder.Build<CyveTorDatabaseActivityFetcher>());
            // This is the same object as the registered loader, so any state it gathers while
            // loading is visible when updating.
            sourceTypeRegistry.RegisterDayViewUpdater(SourceTypeName, dayViewLoader);

            // Register add timeline wizard view model
            sourceTypeRegistry.RegisterAddTimelineViewModelFactory(
                SourceTypeName,
                serviceLocator.GetInstance<AddCyveTorDatabaseSourceTimelineViewModel>);

            sourceTypeRegistry.RegisterSourceType(new SourceType(
                                                      SourceTypeName,
                                                      () => _translator.GetTranslation(TranslationKeyCyveTorDatabase),
                                                      priority: 1)
                                                      .WithHelpTopic(WebTopics.HelpAddCyveTorDatabaseTimeline)
                                                      .WithIcon32Path("pack://application:,,,/ClientPlugins.Timelines.CyveTorDatabase;component/Images/CyveTorDatabase.png")
                                                      .WithGetDescription(() => translator.GetTranslation("CyveTor.Plugin.CyveTorDatabase.Description")));
        }
    }
}
