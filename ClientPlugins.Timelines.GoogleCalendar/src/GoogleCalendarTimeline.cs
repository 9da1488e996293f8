/*
 * A timeline type for calendar data that keeps its settings in the base Timeline property bag and
 * exposes a group color and the calendar ids to show as typed properties.
 */
using System;
using System.Collections.Concurrent;
using Oblatix.CyveTor.Plugins.Groups;
using Oblatix.CyveTor.Plugins.Timelines;
using ClientPlugins.Timelines.GoogleCalendar.Properties;

namespace ClientPlugins.Timelines.GoogleCalendar
{
    // ReSharper disable once UnusedMember.Global
    public class GoogleCalendarTimeline : Timeline
    {
        #region API

        public int GroupColor
        {
            get => GetPropertyValueOrDefault<int>(Resources.PROPERTY_GROUP_COLOR);
            // Stored under a resource-named key; the setter overwrites any earlier value.
            set => Properties[Resources.PROPERTY_GROUP_COLOR] = value;
        }
        
        public string[] CalendarsToShow
        {
            get => GetPropertyValueOrDefault<string[]>(Resources.PROPERTY_CALENDARS_TO_SHOW);
            set => Properties[Resources.PROPERTY_CALENDARS_TO_SHOW] = value;
        }

        /// <summary>
        /// Passes every argument to the base constructor and adds no state of its own.
        /// </summary>
        public GoogleCalendarTimeline(TimelineType timelineType, string typeName, string genericTypeName, Func<Timeline, string> getDefaultDisplayName) : base(timelineType, typeName, genericTypeName, getDefaultDisplayName)
        {
        }

        #endregion
    }
}
