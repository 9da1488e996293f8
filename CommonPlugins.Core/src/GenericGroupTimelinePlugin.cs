/*
 * Registers a generic timeline type marked as a drag-and-drop source, with factories for folders,
 * groups and single-group activities. Unlike the group list variant, it does not enable multiple
 * groups per activity and registers no group list factory.
 */
using Oblatix.CyveTor.Plugins;
using Oblatix.CyveTor.Plugins.Activities;
using Oblatix.CyveTor.Plugins.Folders;
using Oblatix.CyveTor.Plugins.Groups;
using Oblatix.CyveTor.Plugins.Timelines;
using Oblatix.CyveTor.Shared.Plugins;
using Oblatix.CyveTor.Shared.Plugins.ServiceProviders.Manager;

namespace CommonPlugins.Core
{
    [Plugin]
    public class GenericGroupTimelinePlugin
    {
        private const string TranslationKeyActivities = "Activities";

        public GenericGroupTimelinePlugin(ITimelineTypeRegistry timelineTypeRegistry, ITranslator translator, PluginContext pluginContext)
        {
            timelineTypeRegistry.RegisterTimeline(new TimelineType(pluginContext.Spec, "CyveTor/Generic/Group", () => translator.GetTranslation(TranslationKeyActivities)).WithIsDragDropSource(true));
            timelineTypeRegistry.RegisterTimelineEntityFactory("CyveTor/Generic/Group", () => new Folder());
            // Each group's display name is that of the timeline it belongs to.
            timelineTypeRegistry.RegisterTimelineEntityFactory("CyveTor/Generic/Group", () => new Group(g => g.Timeline.DisplayName));
            timelineTypeRegistry.RegisterTimelineEntityFactory("CyveTor/Generic/Group", () => new SingleGroupActivity());
        }
    }
}
