using System;
using System.Collections.Generic;
using System.Linq;
using Oblatix.CyveTor.Plugins;
using Oblatix.CyveTor.Plugins.Activities;
using Oblatix.CyveTor.Shared.DayStartShift;

namespace Oblatix.CyveTor.Client.Plugins.LocalServerType
{
    /// <summary>
    /// A local timeline's change log replayed: its folders, groups, group lists and activities in the order of their
    /// changes, each with the position of the change that made it, and the position of the log's last change.
    /// </summary>
    public class LocalTimelineContent
    {
        public LocalTimelineContent(KeyValuePair<int, TimelineEntity>[] entities, int position)
        {
            Entities = entities;
            Position = position;
        }

        public KeyValuePair<int, TimelineEntity>[] Entities { get; }

        public int Position { get; }

        /// <summary>The entities of a kind that changes after the given position made.</summary>
        public IEnumerable<T> GetEntitiesAfter<T>(int position)
        {
            return Entities.Where(e => e.Key > position).Select(e => e.Value).OfType<T>();
        }

        /// <summary>The activities made after the given position that end on or after the first day and start on or before the last (day numbers).</summary>
        public IEnumerable<Activity> GetActivities(int startDate, int endDate, TimeSpan dayStartShift, int afterPosition)
        {
            return GetEntitiesAfter<Activity>(afterPosition).Where(a => a.EndTime.AsEndDate(dayStartShift) >= startDate && a.StartTime.AsStartDate(dayStartShift) <= endDate);
        }
    }
}
