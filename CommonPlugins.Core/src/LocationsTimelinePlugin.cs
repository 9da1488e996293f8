/*
 * Registers the locations timeline type, named by translating "Locations". It adds factories for
 * single-group activities and for plain groups that receive no display-name callback.
 */
using Oblatix.CyveTor.Plugins;
using Oblatix.CyveTor.Plugins.Activities;
using Oblatix.CyveTor.Plugins.Groups;
using Oblatix.CyveTor.Plugins.Timelines;
using Oblatix.CyveTor.Shared.Plugins;
using Oblatix.CyveTor.Shared.Plugins.ServiceProviders.Manager;

namespace CommonPlugins.Core
{
    [Plugin]
    public class LocationsTimelinePlugin
    {
        private const string TimelineTypeName = "CyveTor/Locations";

        public LocationsTimelinePlugin(ITimelineTypeRegistry timelineTypeRegistry, ITranslator translator, PluginContext pluginContext)
        {
            // The translation is fetched each time the registry invokes the lambda, rather than
            // once in this constructor.
            timelineTypeRegistry.RegisterTimeline(new TimelineType(pluginContext.Spec, TimelineTypeName, () => translator.GetTranslation("Locations")));
            timelineTypeRegistry.RegisterTimelineEntityFactory(TimelineTypeName, () => new SingleGroupActivity());
            timelineTypeRegistry.RegisterTimelineEntityFactory(TimelineTypeName, () => new Group());
        }
    }
}
