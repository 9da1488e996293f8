namespace Oblatix.CyveTor.Common.Timelines
{
    /// <summary>
    /// Raised when changes were added to the change log of a timeline.
    /// </summary>
    public class TimelineChangesAddedEvent
    {
        public TimelineChangesAddedEvent(string timelineKey)
        {
            TimelineKey = timelineKey;
        }

        public string TimelineKey { get; }
    }
}
