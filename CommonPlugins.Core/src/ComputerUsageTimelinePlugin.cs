/*
 * Registers the computer usage timeline type and factories for its activities and groups, handing
 * each entity a callback that computes its default display name. An activity's callback defers to
 * its group's. The group callback maps the group key through ComputerUsageKeys and translates the
 * result with the translator stored at construction.
 */
using Oblatix.CyveTor.Plugins;
using Oblatix.CyveTor.Plugins.Activities;
using Oblatix.CyveTor.Plugins.Groups;
using Oblatix.CyveTor.Plugins.Timelines;
using Oblatix.CyveTor.Plugins.Timelines.ComputerUsage;
using Oblatix.CyveTor.Shared.ObjectBuilding;
using Oblatix.CyveTor.Shared.Plugins;
using Oblatix.CyveTor.Shared.Plugins.ServiceProviders.Manager;

namespace CommonPlugins.Core
{
    [Plugin]
    public class ComputerUsageTimelinePlugin
    {
        private const string TimelineTypeName = "CyveTor/ComputerUsage";

        private readonly ITranslator _translator;

        public ComputerUsageTimelinePlugin(IServiceRegistry serviceRegistry, IObjectBuilder objectBuilder, ITimelineTypeRegistry timelineTypeRegistry, ITranslator translator, PluginContext pluginContext)
        {
            // Kept in a field because the display-name callbacks run after the constructor has
            // returned.
            _translator = translator;

            timelineTypeRegistry.RegisterTimeline(new TimelineType(pluginContext.Spec, TimelineTypeName, () => _translator.GetTranslation("ComputerUsage")));
            timelineTypeRegistry.RegisterTimelineEntityFactory(TimelineTypeName, () => new ComputerUsageActivity(GetDefaultActivityDisplayName));
            timelineTypeRegistry.RegisterTimelineEntityFactory(TimelineTypeName, () => new ComputerUsageGroup(GetDefaultGroupDisplayName));
        }

        private string GetDefaultActivityDisplayName(Activity activity)
        {
            return GetDefaultGroupDisplayName(activity.Group);
        }

        private string GetDefaultGroupDisplayName(Group group)
        {
            // A group whose display name is not the default gets an empty string here rather than
            // a computed name.
            if (!group.IsDisplayNameDefault)
            {
                return string.Empty;
            }

            var translationKey = ComputerUsageKeys.GetTranslationKeyFromKey(group.Key);

            // A key with no translation mapping falls back to the raw key, so such a group shows
            // its key. A mapped key whose translation comes back null yields an empty string
            // instead.
            if (translationKey == null)
            {
                return group.Key;
            }

            return _translator.GetTranslation(translationKey) ?? string.Empty;
        }
    }
}
