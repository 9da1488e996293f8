namespace ClientPlugins.Timelines.ExchangeCalendar
{
    public static partial class ExchangeCalendarImporter
    {
        // The timeline's properties that hold the Exchange web service's user name and its encrypted password.
        public const string Username = "Username";
        public const string Password = "Password";
    }
}
