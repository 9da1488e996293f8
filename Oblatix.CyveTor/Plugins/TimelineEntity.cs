using Oblatix.CyveTor.Plugins.Timelines;

namespace Oblatix.CyveTor.Plugins
{
    /// <summary>
    /// What a timeline holds: activities, groups, group lists and folders.
    /// </summary>
    public abstract class TimelineEntity
    {
        public Timeline Timeline { get; set; }

        /// <summary>The entity's id in the source it was read from.</summary>
        public string SourceId { get; set; }
    }
}
