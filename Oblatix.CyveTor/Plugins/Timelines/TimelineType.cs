/*
 * Describes a kind of timeline that a plug-in offers: its spec, its name, a display name and four
 * behavior flags. The flags start false and change only through the With methods, each of which
 * sets one flag and returns the same instance, so a registration can chain them.
 */
using System;
using Oblatix.CyveTor.Shared.Plugins.ServiceProviders.Manager;

namespace Oblatix.CyveTor.Plugins.Timelines
{
    public class TimelineType
    {
        private readonly Func<string> _getDisplayName;

        public TimelineType(PluginSpec spec, string name, Func<string> getDisplayName)
        {
            Spec = spec;
            Name = name;
            _getDisplayName = getDisplayName;
        }

        public PluginSpec Spec { get; }

        public string Name { get; }

        public bool ActivityCanHaveMultipleGroups { get; private set; }

        public bool IsDragDropSource { get; private set; }

        public bool IsEditable { get; private set; }

        public bool AllowMultipleInstances { get; private set; }

        public string GetDefaultDisplayName()
        {
            // The function is called on each request; its result is not kept.
            return _getDisplayName();
        }

        public TimelineType WithActivityCanHaveMultipleGroups(bool activityCanHaveMultipleGroups)
        {
            ActivityCanHaveMultipleGroups = activityCanHaveMultipleGroups;
            return this;
        }

        public TimelineType WithIsDragDropSource(bool isDragDropSource)
        {
            IsDragDropSource = isDragDropSource;
            return this;
        }

        public TimelineType WithIsEditable(bool isEditable)
        {
            IsEditable = isEditable;
            return this;
        }

        /// <summary>
        /// Unlike the other With methods, the argument defaults to true, so a bare call turns the
        /// flag on.
        /// </summary>
        public TimelineType WithAllowMultipleInstances(bool allowMultipleInstances = true)
        {
            AllowMultipleInstances = allowMultipleInstances;
            return this;
        }
    }
}
