/*
 * Reads a user's calendars and events from the Google Calendar API with read-only OAuth access.
 * OAuth tokens are stored per timeline key in a file store under the given path. Each public call
 * first gets a credential through GetCredentialsAsync and then builds a new CalendarService aimed
 * at the configured base address. The timeline-key GetCalendarEvents loads the calendar color
 * palette once into CalendarColors and lists the user's calendars. It keeps only the requested
 * calendars and asks for each one's events in the time window through the CalendarService
 * overload, packing the results into CalendarGroup values. GetCalendarList returns every calendar
 * as an unchecked list item for selection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ClientPlugins.Timelines.GoogleCalendar.Properties;
using ClientPlugins.Timelines.GoogleCalendar.Wizard;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Auth.OAuth2.Flows;
using Google.Apis.Calendar.v3;
using Google.Apis.Calendar.v3.Data;
using Google.Apis.Json;
using Google.Apis.Services;
using Google.Apis.Util.Store;
using Oblatix.CyveTor.Shared.AppSettings;
using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;
using ClientSecrets = Google.Apis.Auth.OAuth2.ClientSecrets;

namespace ClientPlugins.Timelines.GoogleCalendar
{
    public class GoogleCalendarService
    {
        /// <summary>
        /// The full folder path holds OAuth tokens, keyed by the timeline key passed as the user,
        /// so each timeline keeps its own authorization.
        /// </summary>
        private readonly FileDataStore _dataStore;
        private readonly string _clientSecret;
        private readonly string _clientId;
        private readonly string _baseUri;
        
        /// <summary>
        /// Null until GetColors runs or the setter assigns it; GetCalendarEvents treats null as the
        /// signal to load it.
        /// </summary>
        private IDictionary<string, ColorDefinition> _calendarColors;

        /// <summary>The setting that names the Calendar API's address; the library's own when it has no value.</summary>
        public const string ApiAddressSettingKey = "GoogleCalendarApiAddress";

        public IDictionary<string, ColorDefinition> CalendarColors
        {
            get => _calendarColors;
            set => _calendarColors = value;
        }

        public GoogleCalendarService(string keyPath, GlobalAppSettings globalAppSettings)
        {
            // Read once here into a readonly field, so later changes to the setting do not reach
            // an existing instance.
            _baseUri = globalAppSettings.GetSnapshot().GetOrDefault<string>(ApiAddressSettingKey);
            _clientSecret = Resources.CLIENT_SECRET;
            _clientId = Resources.CLIENT_ID;
            _dataStore = new FileDataStore(keyPath, true);
        }

        public async Task GetColors(string timelineKey)
        {
            var credential = await this.GetCredentialsAsync(timelineKey, CancellationToken.None);
            
            var service = new CalendarService(new BaseClientService.Initializer
            {
                HttpClientInitializer = credential,
                BaseUri = _baseUri,
                ApplicationName = Resources.APPLICATION_NAME,
            });

            // The Calendar map links each calendar color id to its background and foreground
            // definition; GetCalendarEvents looks it up by each calendar's ColorId. Each call
            // replaces the whole cache.
            var colors = await service.Colors.Get().ExecuteAsync();
            CalendarColors = colors.Calendar;
        }
        
        /// <summary>
        /// AuthorizeAsync uses a stored token for this user from _dataStore when one exists, or
        /// else runs the interactive authorization and saves the result. Only the read-only
        /// calendar scope is requested.
        /// </summary>
        public async Task<UserCredential> GetCredentialsAsync(string timelineKey, CancellationToken cancellationToken)
        {
            try
            {
                var clientSecrets = new ClientSecrets
                {
                    ClientId = _clientId,
                    ClientSecret = _clientSecret
                };

                var scopes = new[] {CalendarService.Scope.CalendarReadonly};
                
                return await GoogleWebAuthorizationBroker.AuthorizeAsync(
                    clientSecrets,
                    scopes,
                    user: timelineKey,
                    cancellationToken,
                    dataStore: _dataStore
                ).ConfigureAwait(false);
            }
            
            catch (ArgumentException)
            {
                // Only ArgumentException is replaced, by a general Exception with a fixed message;
                // the original is not attached, and every other exception passes through
                // unchanged.
                throw new Exception("Google could not connect to the TimeLine");
            }
        }
        
        public async Task<CalendarGroup[]> GetCalendarEvents(string timelineKey, DateTime from, DateTime to, string[] calendarIds)
        {
            // The palette is fetched only on the first call; GetColors gets its own credential, so
            // that first call authorizes twice, the second time from the stored token.
            if (CalendarColors == null)
                await GetColors(timelineKey);
            
            var credential = await GetCredentialsAsync(timelineKey, CancellationToken.None);
            var service = new CalendarService(new BaseClientService.Initializer
            {
                HttpClientInitializer = credential,
                BaseUri = _baseUri,
                ApplicationName = Resources.APPLICATION_NAME,
            });

            var calendarList = await service.CalendarList.List().ExecuteAsync();
            // A null calendarIds keeps every calendar, while an empty array keeps none; for
            // example, ids ["a"] against calendars a and b keeps only a.
            var cal = calendarList.Items.Where(o => calendarIds == null || calendarIds.Contains(o.Id));
            var groups = new List<CalendarGroup>();
            // Calendars are queried one after another, so the groups follow the order of the
            // calendar list.
            foreach (var item in cal)
            {
                var events = await GetCalendarEvents(service, item.Id, from, to);
                var group = new CalendarGroup
                {
                    Id = item.Id,
                    Title = item.Summary,
                    Color = Oblatix.CyveTor.Shared.Helpers.ColorHelper.ToRgb(CalendarColors[item.ColorId].Background),
                    CalendarEvents = events.Items.Select(CalendarEvent.FromGoogleEvent).ToArray()
                };
                groups.Add(group);
            }
            
            return groups.ToArray();
        }

        /// <summary>
        /// SingleEvents expands recurring events into separate instances. The API uses TimeMin as a
        /// bound on an event's end and TimeMax as a bound on its start, so events that overlap the
        /// window are returned.
        /// </summary>
        public async Task<Events> GetCalendarEvents(CalendarService service, string calendarId, DateTime from, DateTime to)
        {
            var request = service.Events.List(calendarId);
            request.TimeMin = from;
            request.TimeMax = to;
            request.SingleEvents = true;
            return await request.ExecuteAsync();
        }

        public async Task<GoogleCalendarListItem[]> GetCalendarList(string timelineKey)
        {
            var credential = await this.GetCredentialsAsync(timelineKey, CancellationToken.None);
            var service = new CalendarService(new BaseClientService.Initializer
            {
                HttpClientInitializer = credential,
                BaseUri = _baseUri,
                ApplicationName = Resources.APPLICATION_NAME2,
            });
            
            var calendarList = await service.CalendarList.List().ExecuteAsync();
            var calendars = calendarList.Items.Select(ConvertCalendarToListItem);
            return calendars.ToArray();
        }
        
        /// <summary>
        /// The packed int is split into bytes and rebuilt as a WPF color; for example, 0xFF3366CC
        /// gives A=255, R=0x33, G=0x66, B=0xCC.
        /// </summary>
        private Color ColorFromARGB(int argb)
        {
            var color = System.Drawing.Color.FromArgb(argb);
            return Color.FromArgb(color.A, color.R, color.G, color.B);
        }
        
        /// <summary>
        /// Items start unchecked, so no calendar is preselected, and the brush uses the calendar's
        /// own background color rather than the palette.
        /// </summary>
        private GoogleCalendarListItem ConvertCalendarToListItem(CalendarListEntry calendarListEntry)
        {
            return new GoogleCalendarListItem
            {
                IsChecked = false,                
                Summary = calendarListEntry.Summary,
                Id = calendarListEntry.Id,
                Description = calendarListEntry.Description,
                BackgroundColor = new System.Windows.Media.SolidColorBrush(ColorFromARGB(Oblatix.CyveTor.Shared.Helpers.ColorHelper.ToArgb(calendarListEntry.BackgroundColor))),
            };
        }

    }
}
