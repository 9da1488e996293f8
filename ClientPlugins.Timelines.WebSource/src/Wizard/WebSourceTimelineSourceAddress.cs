namespace ClientPlugins.Timelines.WebSource.Wizard
{
    /// <summary>
    /// Where a web timeline is served and who asks: no user name means the current user's credentials.
    /// </summary>
    public class WebSourceTimelineSourceAddress
    {
        public string Url { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }
    }
}
