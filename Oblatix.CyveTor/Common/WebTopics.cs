namespace Oblatix.CyveTor.Common
{
    /// <summary>
    /// The topics of the program's online help that its windows link to.
    /// </summary>
    public static class WebTopics
    {
        public const string HelpAddCyveTorDatabaseTimeline = "help/add-timeline/cyvetor-database";
        public const string HelpAddCustomWebTimeline = "help/add-timeline/custom-web";
        public const string HelpAddGoogleTimeline = "help/add-timeline/google-calendar";
        public const string HelpAddExchangeTimeline = "help/add-timeline/exchange-calendar";
        public const string HelpAddOutlookTimeline = "help/add-timeline/outlook-calendar";
    }
}
