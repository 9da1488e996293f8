namespace ClientPlugins.Timelines.WebSource.Dto
{
    public class GroupDto
    {
        public string GroupId { get; set; }

        public string DisplayName { get; set; }

        public string DisplayKey { get; set; }

        /// <summary>"#RRGGBB"; none takes the timeline's colour.</summary>
        public string Color { get; set; }

        /// <summary>A 16x16 icon, Base64.</summary>
        public string Icon16 { get; set; }
    }
}
