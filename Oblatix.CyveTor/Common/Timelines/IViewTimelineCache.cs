using Oblatix.CyveTor.Plugins.Timelines;

namespace Oblatix.CyveTor.Common.Timelines
{
    /// <summary>
    /// The timelines that the view knows.
    /// </summary>
    public interface IViewTimelineCache
    {
        /// <summary>The local timeline of the user's own tags.</summary>
        Timeline LocalTagTimeline { get; }
    }
}
