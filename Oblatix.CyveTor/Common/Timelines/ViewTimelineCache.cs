using System;
using Oblatix.CyveTor.Common.Core;
using Oblatix.CyveTor.Plugins.Timelines;

namespace Oblatix.CyveTor.Common.Timelines
{
    /// <summary>
    /// The timelines that the view knows. No timelines are stored here: the local tag timeline is made, once, as a
    /// tags timeline of the local source type with a key of its own.
    /// </summary>
    public class ViewTimelineCache : IViewTimelineCache
    {
        private readonly Lazy<Timeline> _localTagTimeline;

        public ViewTimelineCache(ITimelineFactory timelineFactory)
        {
            _localTagTimeline = new Lazy<Timeline>(() =>
            {
                var timeline = timelineFactory.Create(Timeline.CurrentSchemaVersion, "CyveTor/Tags");
                timeline.SourceTypeName = "CyveTor/Local";
                timeline.TimelineKey = Guid.NewGuid().ToString();
                return timeline;
            });
        }

        public Timeline LocalTagTimeline => _localTagTimeline.Value;
    }
}
