/*
 * Adapts the importer to the activity-fetch interface. Enumerate turns the integer bounds into
 * dates through Helpers.TicksToDate and picks the day start shift. It then has the importer read
 * the timeline's calendar, creating each group and activity through the entity factory for that
 * timeline, and yields the activities ordered by end time.
 */
using Oblatix.CyveTor.Client.Plugins;
using Oblatix.CyveTor.Common.Servers.Repositories;
using Oblatix.CyveTor.Plugins;
using Oblatix.CyveTor.Plugins.Activities;
using Oblatix.CyveTor.Plugins.Groups;
using Oblatix.CyveTor.Plugins.Timelines;
using Oblatix.CyveTor.Shared.AppSettings;
using Oblatix.CyveTor.Shared.DayStartShift;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ClientPlugins.Timelines.ExchangeCalendar
{
	public class ExchangeCalendarActivityFetcher : IActivityFetcher
	{
		private readonly ITimelineEntityFactory _timelineEntityFactory;
		private readonly Office365Credentials _credentials;
        private readonly Office365CalendarService _calendarService;
        private readonly IPE _passwordProtector;
        private readonly GlobalAppSettings _globalAppSettings;

        public ExchangeCalendarActivityFetcher(ITimelineEntityFactory timelineEntityFactory, Office365Credentials credentials, Office365CalendarService office365CalenderService, IPE passwordProtector, GlobalAppSettings globalAppSettings)
		{
			_timelineEntityFactory = timelineEntityFactory;
            _credentials = credentials;
            _calendarService = office365CalenderService;
            _passwordProtector = passwordProtector;
            _globalAppSettings = globalAppSettings;
		}

		public IEnumerable<Activity> Enumerate(Timeline timeline, int startDate, int endDate, string query, bool matchAdditionalData)
		{
			// When the setting is off the shift is zero, so an all-day item is kept only if it
			// starts exactly at the range start.
			var dayStartShift = _globalAppSettings.ShiftDayEnabled ? _globalAppSettings.DayStartShift : new TimeSpan(0, 0, 0);

			// Because Enumerate is an iterator, the calendar is only queried once the caller
			// starts enumerating. A missing-credentials exception therefore surfaces during
			// enumeration, not at the call.
			foreach (var item in ExchangeCalendarImporter.GetEvents((ExchangeCalendarTimeline)timeline, () => _timelineEntityFactory.Create<Group>(timeline), () => _timelineEntityFactory.Create<Activity>(timeline), Helpers.TicksToDate(startDate), Helpers.TicksToDate(endDate), _calendarService, _passwordProtector.D, dayStartShift).OrderBy(a => a.EndTime))
			{
				yield return item;
			}
		}
	}
}
