using System.Collections.Generic;

namespace ClientPlugins.Timelines.WebSource.Dto
{
    /// <summary>
    /// What a web timeline's address answers for a time range (JSON): its colour, activities and groups.
    /// </summary>
    public class TimelineDto
    {
        public string Color { get; set; }

        public List<ActivityDto> Activities { get; set; }

        public List<GroupDto> Groups { get; set; }
    }
}
