using System.Security.Cryptography;
using Microsoft.Identity.Client;
using Newtonsoft.Json;

namespace ClientPlugins.Timelines.ExchangeCalendar
{
    public static class AuthenticationConstants
    {
        // The Client ID is used to identify this application when requesting tokens.
        public const string ClientId = "00000000-0000-0000-0000-000000000000";

        // The Reply URI for this application
        public const string ReplyUri = "http://localhost";

        public const string GraphResource = "https://graph.microsoft.com/.default";
    }
}
