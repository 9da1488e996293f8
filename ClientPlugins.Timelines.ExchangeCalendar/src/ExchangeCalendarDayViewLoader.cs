/*
 * Loads calendar activities for the day view away from the calling code. BeginLoad queues one work
 * item that walks the requested timelines in order and asks the importer for each timeline's
 * events between the two local times. Each timeline is reported through its own onLoadComplete
 * call with a one-entry dictionary. A failure on one timeline is reported with its exception and
 * does not stop the others.
 */
using Oblatix.CyveTor.Client.Views.DayView;
using Oblatix.CyveTor.Common.Servers.Repositories;
using Oblatix.CyveTor.Plugins;
using Oblatix.CyveTor.Plugins.Activities;
using Oblatix.CyveTor.Plugins.Folders;
using Oblatix.CyveTor.Plugins.Groups;
using Oblatix.CyveTor.Plugins.Timelines;
using Oblatix.CyveTor.Shared.AppSettings;
using Oblatix.CyveTor.Shared.DayStartShift;
using Oblatix.CyveTor.Shared.Helpers;
using System;
using System.Collections.Generic;

namespace ClientPlugins.Timelines.ExchangeCalendar
{
	public class ExchangeCalendarDayViewLoader : IDayViewLoader
	{
		private readonly ITimelineEntityFactory _timelineEntityFactory;
        private readonly Office365Credentials _credentials;
        private readonly Office365CalendarService _calendarService;
        private readonly IPE _passwordProtector;
        private readonly GlobalAppSettings _globalAppSettings;

        public ExchangeCalendarDayViewLoader(ITimelineEntityFactory timelineEntityFactory, Office365Credentials credentials, Office365CalendarService office365CalenderService, IPE passwordProtector, GlobalAppSettings globalAppSettings)
		{
			_timelineEntityFactory = timelineEntityFactory;
            _credentials = credentials;
            _calendarService = office365CalenderService;
            _passwordProtector = passwordProtector;
            _globalAppSettings = globalAppSettings;
		}

		public void BeginLoad(Dictionary<Timeline, object> timelinesWithTimestamps, DateTime fromLocalTime, DateTime toLocalTime, Action<Dictionary<Timeline, DayViewLoadResult>, Exception> onLoadComplete)
		{
			// All timelines share this single work item, so they load one after another and every
			// onLoadComplete call is made from inside it. An empty dictionary produces no callback
			// at all.
			ThreadHelper.QueueUserWorkItem(() =>
			{
                foreach (var timelinesWithTimestamp in timelinesWithTimestamps)
                {
                    DayViewLoadResult result = null;

                    try
                    {
                        var activities = ExchangeCalendarImporter.GetEvents((ExchangeCalendarTimeline)timelinesWithTimestamp.Key, () => _timelineEntityFactory.Create<Group>(timelinesWithTimestamp.Key), () => _timelineEntityFactory.Create<Activity>(timelinesWithTimestamp.Key), fromLocalTime, toLocalTime, _calendarService, _passwordProtector.D, _globalAppSettings.ShiftDayEnabled ? _globalAppSettings.DayStartShift : new TimeSpan(0, 0, 0));

                        // Results from this source carry no folders, hence the empty folder array.
                        result = new DayViewLoadResult(activities, new Folder[0], null);
                    }
                    catch (Exception ex)
                    {
                        // The failed timeline is reported with a null result and the exception.
                        // The continue skips the success callback below, so the timeline is not
                        // reported twice.
                        onLoadComplete(new Dictionary<Timeline, DayViewLoadResult>
                            {
                                { timelinesWithTimestamp.Key, null }
                            }, ex);
                        continue;
                    }

					onLoadComplete(new Dictionary<Timeline, DayViewLoadResult>
						{
							{ timelinesWithTimestamp.Key, result }
						}, null);
				}
			});
		}
	}
}
