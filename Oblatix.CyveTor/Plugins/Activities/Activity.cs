/*
 * A timed timeline entry with extra data, an active flag and groups, whose display name can fall
 * back to a function given at construction.
 */
using System;
using System.Collections.Generic;
using Oblatix.CyveTor.Plugins.GroupLists;
using Oblatix.CyveTor.Plugins.Groups;

namespace Oblatix.CyveTor.Plugins.Activities
{
    public abstract class Activity : TimelineEntity
    {
        private readonly Func<Activity, string> _getDefaultDisplayName;
        private string _displayName;

        protected Activity(Func<Activity, string> getDefaultDisplayName)
        {
            _getDefaultDisplayName = getDefaultDisplayName;
        }

        public int ActivityId { get; set; }

        public string DisplayName
        {
            // A name set through the setter wins; otherwise the function is called on each read,
            // and with no function the name is null.
            get => _displayName ?? _getDefaultDisplayName?.Invoke(this);
            set => _displayName = value;
        }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public string AdditionalData { get; set; }

        public bool IsActive { get; set; } = true;

        /// <summary>The activity's group, for an activity of one group.</summary>
        public Group Group { get; set; }

        /// <summary>The activity's groups, for an activity of several groups.</summary>
        public GroupList GroupList { get; set; }

        /// <summary>
        /// A GroupList whose Groups is not null wins over Group; otherwise the single Group as a
        /// one-item array, otherwise an empty array, so never null.
        /// </summary>
        public IEnumerable<Group> Groups => GroupList?.Groups ?? (Group != null ? new[] { Group } : new Group[0]);
    }
}
