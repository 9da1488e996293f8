/*
 * Registers a generic timeline type in which an activity may belong to several groups and which is
 * marked as a drag-and-drop source. It adds factories for folders, groups, group lists and
 * multiple-group activities.
 */
using Oblatix.CyveTor.Plugins;
using Oblatix.CyveTor.Plugins.Activities;
using Oblatix.CyveTor.Plugins.Folders;
using Oblatix.CyveTor.Plugins.GroupLists;
using Oblatix.CyveTor.Plugins.Groups;
using Oblatix.CyveTor.Plugins.Timelines;
using Oblatix.CyveTor.Shared.Plugins;
using Oblatix.CyveTor.Shared.Plugins.ServiceProviders.Manager;

namespace CommonPlugins.Core
{
    [Plugin]
    public class GenericGroupListTimelinePlugin
    {
        private const string TranslationKeyActivities = "Activities";

        public GenericGroupListTimelinePlugin(ITimelineTypeRegistry timelineTypeRegistry, ITranslator translator, PluginContext pluginContext)
        {
            // The type name literal is repeated in each call below and must match exactly for the
            // factories to attach to this timeline type.
            timelineTypeRegistry.RegisterTimeline(new TimelineType(pluginContext.Spec, "CyveTor/Generic/GroupList", () => translator.GetTranslation(TranslationKeyActivities)).WithActivityCanHaveMultipleGroups(true).WithIsDragDropSource(true));
            timelineTypeRegistry.RegisterTimelineEntityFactory("CyveTor/Generic/GroupList", () => new Folder());
            // Groups created here take their display name from the display name of the timeline
            // they belong to.
            timelineTypeRegistry.RegisterTimelineEntityFactory("CyveTor/Generic/GroupList", () => new Group(g => g.Timeline.DisplayName));
            timelineTypeRegistry.RegisterTimelineEntityFactory("CyveTor/Generic/GroupList", () => new GroupList());
            timelineTypeRegistry.RegisterTimelineEntityFactory("CyveTor/Generic/GroupList", () => new MultipleGroupActivity());
        }
    }
}
