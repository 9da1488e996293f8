/*
 * Fetches the signed-in user's calendar events between two times from Microsoft Graph's
 * calendarView and returns them as one array. It follows the paged results until no next page is
 * given. An expired access token is renewed before the first request. The base address comes from
 * the global settings and falls back to the public Graph v1.0 address.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Oblatix.CyveTor.Shared.AppSettings;

namespace ClientPlugins.Timelines.ExchangeCalendar
{
    /// <summary>
    /// Reads the signed-in user's calendar view from Microsoft Graph with the Office 365 credentials, renewing an
    /// expired token first. The service's address is a setting, Microsoft Graph's own by default.
    /// </summary>
    public class Office365CalendarService
    {
        /// <summary>
        /// Key of the global setting that overrides the Graph base address; a trailing slash in its
        /// value is trimmed before use.
        /// </summary>
        public const string GraphAddressSettingKey = "ExchangeCalendar.GraphAddress";
        private const string DefaultGraphAddress = "https://graph.microsoft.com/v1.0";

        /// <summary>
        /// One HttpClient is shared by all instances; the bearer token goes on each request message
        /// rather than on the client, so calls using different tokens don't mix.
        /// </summary>
        private static readonly HttpClient HttpClient = new HttpClient();

        private readonly Office365Credentials _credentials;
        private readonly Office365Authentication _authentication;
        private readonly GlobalAppSettings _globalAppSettings;

        public Office365CalendarService(Office365Credentials credentials, Office365Authentication authentication, GlobalAppSettings globalAppSettings)
        {
            _credentials = credentials;
            _authentication = authentication;
            _globalAppSettings = globalAppSettings;
        }

        public Task<Office365CalendarItem[]> GetCalendarItems(DateTime from, DateTime to, ExchangeCalendarTimeline timeline)
        {
            // Must run before the fetch, which reads the credentials object for its expiry and
            // token.
            _credentials.SetGlobalCredentialsFromTimelineOptions(timeline);
            return GetCalendarItems(from, to);
        }

        public async Task<Office365CalendarItem[]> GetCalendarItems(DateTime from, DateTime to)
        {
            // Checked once per call, so a token that expires while later pages are still being
            // read is not renewed.
            if (_credentials.ValidUntil <= DateTimeOffset.UtcNow)
            {
                await _authentication.RefreshTokenSilentlyAsync().ConfigureAwait(false);
            }

            var graphAddress = _globalAppSettings.GetSnapshot().GetOrDefault(GraphAddressSettingKey, DefaultGraphAddress);
            // FormatTime turns a local 09:30 at UTC+2 into 07:30:00Z, with the colons escaped for
            // the query.
            var address = $"{graphAddress.TrimEnd('/')}/me/calendarView?startDateTime={FormatTime(from)}&endDateTime={FormatTime(to)}";
            var items = new List<Office365CalendarItem>();
            while (address != null)
            {
                using (var request = new HttpRequestMessage(HttpMethod.Get, address))
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _credentials.AccessToken);
                    using (var response = await HttpClient.SendAsync(request).ConfigureAwait(false))
                    {
                        response.EnsureSuccessStatusCode();
                        var page = JObject.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                        items.AddRange(page["value"].ToObject<Office365CalendarItem[]>());
                        // The next-page address already carries the query; on the last page the
                        // property is absent, the cast gives null and the loop ends.
                        address = (string)page["@odata.nextLink"];
                    }
                }
            }

            return items.ToArray();
        }

        private static string FormatTime(DateTime localTime)
        {
            return Uri.EscapeDataString(localTime.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture));
        }
    }
}
