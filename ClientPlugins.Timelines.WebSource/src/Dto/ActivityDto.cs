using System;

namespace ClientPlugins.Timelines.WebSource.Dto
{
    public class ActivityDto
    {
        public string DisplayName { get; set; }

        /// <summary>The <see cref="GroupDto.GroupId"/> of the activity's group; none puts it in the default group.</summary>
        public string GroupId { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public string AdditionalData { get; set; }

        public bool? IsActive { get; set; }
    }
}
