/*
 * Loads the day view's activities for web timelines with one HTTP request per timeline over the
 * requested range, one timeline after another. Each response is translated through the shared
 * TimelineDtoTranslator and reported by its own onLoadComplete call, so the callback runs once per
 * timeline rather than once for the whole batch.
 */
using ClientPlugins.Timelines.WebSource.Wizard;
using Oblatix.CyveTor.Client.Views.DayView;
using Oblatix.CyveTor.Plugins.Folders;
using Oblatix.CyveTor.Plugins.Timelines;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ClientPlugins.Timelines.WebSource
{
    public class WebDayViewLoader : IDayViewLoader
    {
        private readonly TimelineDtoTranslator _timelineDtoTranslator;
        private readonly WebSourceTimelineSourceAddressSerializer _addressSerializer;

        public WebDayViewLoader(TimelineDtoTranslator timelineDtoTranslator, WebSourceTimelineSourceAddressSerializer addressSerializer)
        {
            _timelineDtoTranslator = timelineDtoTranslator;
            _addressSerializer = addressSerializer;
        }

        /// <summary>
        /// Being async void, it returns to the caller at the first await; results and errors reach
        /// the caller only through onLoadComplete.
        /// </summary>
        public async void BeginLoad(Dictionary<Timeline, object> timelinesWithTimestamps, DateTime fromLocalTime, DateTime toLocalTime, Action<Dictionary<Timeline, DayViewLoadResult>, Exception> onLoadComplete)
        {
            foreach (var timeline in timelinesWithTimestamps.Keys)
            {
                try
                {
                    var timelineDto =
                        await
                            HttpHelper.GetTimelineAsync(_addressSerializer.Deserialize(timeline.SourceAddress), fromLocalTime, toLocalTime);
                    _timelineDtoTranslator.SetTimeline(timeline, timelineDto);
                    // The activities are read right after SetTimeline, before the next await,
                    // while the shared translator still holds this timeline's DTO; the result
                    // carries no folders.
                    onLoadComplete(new[] { timeline }.ToDictionary(t => t, t => new DayViewLoadResult(_timelineDtoTranslator.Activities.Values.ToArray(), new Folder[0], null)), null);
                }
                catch (Exception e)
                {
                    // A failure reports a null result together with the exception for this
                    // timeline, and the loop continues with the next one.
                    onLoadComplete(new[] { timeline }.ToDictionary(t => t, t => (DayViewLoadResult)null), e);
                }
            }
        }
    }
}
