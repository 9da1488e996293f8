/*
 * Turns Exchange calendar items into activities for a time window. The public GetEvents picks a
 * source from the timeline: either the legacy service with a stored username and password, or the
 * Office 365 service with an access token. It then hands the items to the overload for that item
 * type. Both overloads share one group across all activities they return, keep only those all-day
 * items that start at the shifted window start, stretch kept all-day items over the whole window,
 * and clip timed items to it.
 */
using Exchange365WS;
using Oblatix.CyveTor.Client.Plugins;
using Oblatix.CyveTor.Plugins.Activities;
using Oblatix.CyveTor.Plugins.Groups;
using Oblatix.CyveTor.Shared.DayStartShift;
using Oblatix.CyveTor.Shared.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ClientPlugins.Timelines.ExchangeCalendar
{
    public static partial class ExchangeCalendarImporter
	{
		/// <summary>
		/// Stored credentials win over the token: when both the Password and Username properties
		/// exist, the legacy service is used even if AccessToken is set. With neither the pair nor
		/// a token, the method throws.
		/// </summary>
		public static Activity[] GetEvents(ExchangeCalendarTimeline timeline, Func<Group> getNewGroup, Func<Activity> getNewActivity, DateTime from, DateTime to, Office365CalendarService office365CalenderService, Func<string, string> decryptPassword, TimeSpan dayStartShift)
		{
			if (timeline.Properties.TryGetValue(Password, out object password) &&
				timeline.Properties.TryGetValue(Username, out object username))
			{
#pragma warning disable 618

				// Both property values are cast to string, and the password goes through
				// decryptPassword before the call.
				var items = LegacyApi.ExchangeCalendarService.GetCalendarItems((string)username, decryptPassword((string)password), from, to);

#pragma warning restore 618

				return GetEvents(getNewActivity, getNewGroup, items.ToArray(), from, to, dayStartShift);
			}
            else
            {
                if (timeline.AccessToken != null)
                {
                    // Result makes the caller wait here until the Office 365 request completes.
                    var items = office365CalenderService.GetCalendarItems(from, to, timeline).Result;

                    return GetEvents(getNewActivity, getNewGroup, items, from, to, dayStartShift);
                }
            }

            throw new Exception(
                "Exchange Calendar timeline: not found username or password or token");
		}
        private static Activity[] GetEvents(Func<Activity> getActivity, Func<Group> getGroup, Office365CalendarItem[] items, DateTime from, DateTime to, TimeSpan dayStartShift)
        {
            // One group is created per call and shared by every activity. Its name, key, colour
            // and source id are only set inside the loop, so if no item is kept, the group keeps
            // its empty display name and source id.
            var group = getGroup();
            group.DisplayName = string.Empty;
            group.SourceId = string.Empty;
            var activities = new List<Activity>();
            foreach (var item in items)
            {
                // An all-day item is kept only when its start equals the window start shifted by
                // dayStartShift. Here the raw start is compared without ToLocalTime.
                if (item.isAllDay && !from.GetShiftedTime(dayStartShift).Equals(item.start.dateTime))
                {
                    continue;
                }
                var activity = getActivity();
                activity.SourceId = item.id;
                // Example: subject Standup, location Room 2 and categories Blue and Red give
                // "Standup (Room 2) [Blue,Red]". An empty location or an empty category list adds
                // nothing.
                activity.DisplayName = item.subject +
                                       (!string.IsNullOrEmpty(item.location.displayName)
                                           ? $" ({item.location.displayName})"
                                           : "") +
                                       ((item.categories != null && item.categories.Count > 0)
                                           ? $" [{string.Join(",", item.categories)}]"
                                           : "");
                activity.AdditionalData = item.subject;
                activity.Group = group;
                // A kept all-day item spans the full from-to window and is marked inactive,
                // instead of using its own times.
                if (item.isAllDay)
                {
                    activity.StartTime = from;
                    activity.EndTime = to;
                    activity.IsActive = false;
                }
                else
                {
                    // Timed items are clipped to the window after conversion to local time.
                    // Example: a window of 08:00-18:00 and an item of 07:30-09:00 give
                    // 08:00-09:00.
                    activity.StartTime = from > item.start.dateTime.ToLocalTime()
                        ? from
                        : item.start.dateTime.ToLocalTime();

                    activity.EndTime = to < item.end.dateTime.ToLocalTime()
                        ? to
                        : item.end.dateTime.ToLocalTime();
                }
                
                group.Color = ColorHelper.RgbValuesToColor(97,152,211);
                group.SourceId = "ExchangeCalender";
                activities.Add(activity);
                
                group.DisplayName = "Exchange Calender";
                group.DisplayKey = group.DisplayName;
            }
            return activities.ToArray();
        }
        private static Activity[] GetEvents(Func<Activity> getActivity, Func<Group> getGroup, CalendarItemType[] items, DateTime from, DateTime to, TimeSpan dayStartShift)
        {
            var group = getGroup();
            group.DisplayName = string.Empty;
            group.SourceId = string.Empty;
            var activities = new List<Activity>();
            foreach (var item in items)
            {
                // The all-day rule matches the Office 365 overload, except that Start is converted
                // to local time before the comparison.
                if (item.IsAllDayEvent)
                {
                    if (!from.GetShiftedTime(dayStartShift).Equals(item.Start.ToLocalTime()))
                    {
                        continue;
                    }
                }
                var activity = getActivity();
                activity.SourceId = item.ItemId.Id;
                activity.DisplayName = item.Subject +
                                       (!string.IsNullOrEmpty(item.Location)
                                           ? $" ({item.Location})"
                                           : "") +
                                       ((item.Categories != null && item.Categories.Length != 0)
                                           ? $" [{string.Join(",", item.Categories)}]"
                                           : "");
                activity.AdditionalData = item.Subject;
                activity.Group = group;
                if (item.IsAllDayEvent)
                {
                    activity.StartTime = from;
                    activity.EndTime = to;
                    activity.IsActive = false;
                }
                else
                {
                    activity.StartTime = from > item.Start.ToLocalTime()
                        ? from
                        : item.Start.ToLocalTime();

                    // Same clipping as the Office 365 overload: an item ending at 19:00 in a
                    // window that ends at 18:00 gets an EndTime of 18:00.
                    activity.EndTime = to < item.End.ToLocalTime()
                        ? to
                        : item.End.ToLocalTime();
                }

                group.Color = ColorHelper.RgbValuesToColor(97, 152, 211);
                group.SourceId = "ExchangeCalender";
                activities.Add(activity);

                group.DisplayName = "Exchange Calender";
                group.DisplayKey = group.DisplayName;
            }
            return activities.ToArray();
        }
    }
}
