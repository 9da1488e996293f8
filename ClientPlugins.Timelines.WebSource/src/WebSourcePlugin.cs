/*
 * Registers the web timeline source type with the client when the plugin is constructed. It
 * registers the type's day view loader, its add-timeline wizard page, its display metadata and its
 * activity fetcher, all under the CyveTor/Web source type name. A single TimelineDtoTranslator is
 * built and handed to both the loader and the fetcher, so they share its per-fetch state.
 */
using Oblatix.CyveTor.Client.ActivityTimelines;
using Oblatix.CyveTor.Common;
using Oblatix.CyveTor.Common.Localization;
using Oblatix.CyveTor.Plugins;
using Oblatix.CyveTor.Shared.Ioc;
using Oblatix.CyveTor.Shared.ObjectBuilding;
using Oblatix.CyveTor.Shared.Plugins;
using Oblatix.CyveTor.Plugins.Timelines;
using System.Net.Http;
using ClientPlugins.Timelines.WebSource.Wizard;

namespace ClientPlugins.Timelines.WebSource
{
    [Plugin]
    public class WebSourcePlugin
    {
        private const string TranslationKeyCustomWebSourceType = "CyveTor.Plugin.CustomWebSource.Name";
        public const string SourceTypeName = "CyveTor/Web";

        public WebSourcePlugin(IServiceLocator serviceLocator, ITranslator translator, ISourceTypeRegistry sourceTypeRegistry, IObjectBuilder objectBuilder, IServiceRegistry serviceRegistry)
        {
            // Registered before the Build calls below, whose loader and fetcher constructors take
            // this serializer.
            serviceRegistry.RegisterInstance<WebSourceTimelineSourceAddressSerializer>();
            var timelineDtoTranslator = objectBuilder.Build<TimelineDtoTranslator>();
            var webDayViewLoader = objectBuilder.Build<WebDayViewLoader>(ConstructorParameter.Create(timelineDtoTranslator));
            sourceTypeRegistry.RegisterDayViewLoader(SourceTypeName, webDayViewLoader);
            // Passed as a method group, so the service locator is asked for the wizard view model
            // each time the delegate is invoked rather than once here.
            sourceTypeRegistry.RegisterAddTimelineViewModelFactory(SourceTypeName, serviceLocator.GetInstance<AddWebSourceTimelineViewModel>);
            // Name and description are lambdas, so each translation is looked up when it is read
            // rather than at registration.
            sourceTypeRegistry.RegisterSourceType(new SourceType(SourceTypeName, () => translator.GetTranslation(TranslationKeyCustomWebSourceType), 6)
                                                      .WithHelpTopic(WebTopics.HelpAddCustomWebTimeline)
                                                      .WithIcon32Path("pack://application:,,,/ClientPlugins.Timelines.WebSource;component/Images/CustomSource.png")
                                                      .WithGetDescription(() => translator.GetTranslation("CyveTor.Plugin.CustomWebSource.Description"))
                                                      );
            sourceTypeRegistry.RegisterActivityFetcher(SourceTypeName, objectBuilder.Build<WebActivityFetcher>(ConstructorParameter.Create(timelineDtoTranslator)));
        }
    }
}
