using System.Collections.Generic;
using Oblatix.CyveTor.Plugins.Timelines;

namespace Oblatix.CyveTor.Client.Views
{
    /// <summary>
    /// What the timeline editor's wizard works on: the timeline being edited, if any, and the timelines its pages
    /// added or changed, which the timeline editor saves when the wizard ends.
    /// </summary>
    public class TimelineEditorWizardState
    {
        private readonly List<Timeline> _addedTimelines = new List<Timeline>();
        private readonly List<Timeline> _updatedTimelines = new List<Timeline>();

        public TimelineEditorWizardState(Timeline editedTimeline = null)
        {
            EditedTimeline = editedTimeline;
        }

        public Timeline EditedTimeline { get; }

        public IReadOnlyList<Timeline> AddedTimelines => _addedTimelines;

        public IReadOnlyList<Timeline> UpdatedTimelines => _updatedTimelines;

        public void AddTimeline(Timeline timeline)
        {
            _addedTimelines.Add(timeline);
        }

        public void UpdateTimeline(Timeline timeline)
        {
            _updatedTimelines.Add(timeline);
        }
    }
}
