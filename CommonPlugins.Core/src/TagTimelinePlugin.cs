/*
 * Registers an editable tags timeline type in which an activity may carry several groups, with
 * factories for tag activities and tag groups. Tag activities get a static callback that builds
 * their default name from their groups' display keys.
 */
using Oblatix.CyveTor.Plugins;
using Oblatix.CyveTor.Plugins.Activities;
using Oblatix.CyveTor.Plugins.Groups;
using Oblatix.CyveTor.Plugins.Timelines;
using Oblatix.CyveTor.Plugins.Timelines.Tags;
using Oblatix.CyveTor.Shared.Plugins;
using Oblatix.CyveTor.Shared.Plugins.ServiceProviders.Manager;
using Oblatix.CyveTor.Shared.Tags;
using System.Linq;

namespace CommonPlugins.Core
{
    [Plugin]
    public class TagTimelinePlugin
    {
        private const string TimelineTypeName = "CyveTor/Tags";
        private const string TranslationKeyTags = "Tags";

        /// <summary>
        /// Public string constants, each equal to its own name, for other code to reference.
        /// </summary>
        public const string StopwatchName = "StopwatchName";
        public const string StopwatchNotes = "StopwatchNotes";
        public const string StopwatchNotificationEveryXMinutes = "StopwatchNotificationEveryXMinutes";
        public const string StopwatchStartTime = "StopwatchStartTime";

        private readonly ITranslator _translator;

        public TagTimelinePlugin(ITimelineTypeRegistry timelineTypeRegistry, ITranslator translator, PluginContext pluginContext)
        {
            _translator = translator;

            timelineTypeRegistry.RegisterTimeline(new TimelineType(pluginContext.Spec, TimelineTypeName, () => _translator.GetTranslation(TranslationKeyTags)).WithActivityCanHaveMultipleGroups(true).WithIsEditable(true));
            timelineTypeRegistry.RegisterTimelineEntityFactory(TimelineTypeName, () => new TagActivity(GetDefaultDisplayName));
            timelineTypeRegistry.RegisterTimelineEntityFactory(TimelineTypeName, () => new TagGroup());
        }

        private static string GetDefaultDisplayName(Activity activity)
        {
            // Group display keys pass through TagUtil.GetDisplayNameWithoutLabels, and the results
            // are joined with ", ". For example, if that yields "Work" and "Urgent", the name is
            // "Work, Urgent". If it yields nothing, the name is an empty string.
            return string.Join(", ", TagUtil.GetDisplayNameWithoutLabels(activity.Groups.Select(g => g.DisplayKey)).ToArray());
        }
    }
}
