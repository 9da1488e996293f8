/*
 * Defines a selected Outlook calendar (display name, color, folder id) and a timeline type that
 * keeps its list of calendars and a category flag in the base Timeline's property bag under the
 * fixed keys "OutlookCalendars" and "UseCategories".
 */
using System;
using System.Collections.Generic;
using Oblatix.CyveTor.Plugins.Timelines;

namespace ClientPlugins.Timelines.OutlookCalendar
{
    public class OutlookCalendar
    {
        public string Name
        {
            get;
            set;
        }
        public int Color
        {
            get;
            set;
        }
        public string OutlookCalendarId { get; set; }
    }

    public class OutlookCalendarTimeline : Timeline
    {
        public const string TimelineTypeName = OutlookCalendarLoaderPlugin.TimelineTypeName;

        public OutlookCalendarTimeline(TimelineType timelineType, string typeName, string genericTypeName, Func<Timeline, string> getDefaultDisplayName) : base(timelineType, typeName, genericTypeName, getDefaultDisplayName)
        {
        }
        
        public List<OutlookCalendar> OutlookCalendars
        {
            get
            {
                // When the property bag holds no list, an empty one is created and stored through
                // the setter, so later reads return that same instance and edits made to it are
                // kept.
                return base.GetPropertyValueOrDefault<List<OutlookCalendar>>("OutlookCalendars") ?? (OutlookCalendars = new List<OutlookCalendar>());
            }
            set
            {
                Properties["OutlookCalendars"] = value;
            }
        }

        public bool UseCategories
        {
            get
            {
                // A missing or null stored value reads as false.
                return GetPropertyValueOrDefault<bool?>("UseCategories") ?? false;
            }
            set
            {
                Properties["UseCategories"] = value;
            }
        }
    }
}
