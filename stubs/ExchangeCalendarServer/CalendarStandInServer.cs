// Loopback stand-in for the Microsoft Graph calendar (GET /v1.0/me/calendarView) and the Exchange web service
// (POST /ews/exchange.asmx, FindItem in the calendar's view), over HTTPS on 127.0.0.1. Both answer from the JSON
// file of calendar items, filtered by the requested range. Sign-in is not rebuilt: the stand-in gives out one access
// token (valid for an hour) that the Graph calendar accepts; the web service takes one user name and password.
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace ExchangeCalendarServer
{
    public class CalendarStandInServer : IAsyncDisposable
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Messages = "http://schemas.microsoft.com/exchange/services/2006/messages";
        private static readonly XNamespace Types = "http://schemas.microsoft.com/exchange/services/2006/types";

        private readonly WebApplication _application;
        private readonly string _itemsPath;
        private readonly string _username;
        private readonly string _password;

        private CalendarStandInServer(WebApplication application, string itemsPath, string username, string password, string accessToken)
        {
            _application = application;
            _itemsPath = itemsPath;
            _username = username;
            _password = password;
            AccessToken = accessToken ?? Convert.ToHexString(RandomNumberGenerator.GetBytes(24));
            ValidUntilUtc = DateTime.UtcNow.AddHours(1);
        }

        public string AccessToken { get; }

        public DateTime ValidUntilUtc { get; }

        public string Address { get; private set; }

        public string GraphAddress => Address + "/v1.0";

        public string ExchangeWebServiceAddress => Address + "/ews/exchange.asmx";

        /// <summary>The timeline properties that a sign-in gives: the token, when it expires, an empty token cache.</summary>
        public JsonObject SignInProperties => new JsonObject
        {
            ["AccessToken"] = AccessToken,
            ["ValidUntilUtc"] = ValidUntilUtc.ToString("o"),
            ["SerializedTokenCache"] = new JsonArray(),
            ["SerializedTokenCacheFormat"] = "MsalV3",
        };

        public static async Task<CalendarStandInServer> StartAsync(string itemsPath, string username, string password, string accessToken = null, int port = 0)
        {
            var certificate = StandInCertificate.LoadOrCreate();
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.ConfigureKestrel(options => options.Listen(IPAddress.Loopback, port, listen => listen.UseHttps(certificate)));
            var application = builder.Build();
            var server = new CalendarStandInServer(application, itemsPath, username, password, accessToken);
            application.MapGet("/v1.0/me/calendarView", server.GetCalendarView);
            application.MapPost("/ews/exchange.asmx", server.PostExchangeWebService);
            await application.StartAsync();
            server.Address = application.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            return server;
        }

        private IResult GetCalendarView(HttpContext context)
        {
            var authorization = context.Request.Headers.Authorization.ToString();
            if (authorization != "Bearer " + AccessToken || DateTime.UtcNow >= ValidUntilUtc)
            {
                return Results.Json(new { error = new { code = "InvalidAuthenticationToken", message = "Access token is empty, invalid or expired." } }, statusCode: 401);
            }

            if (!TryParseTime(context.Request.Query["startDateTime"], out var from) || !TryParseTime(context.Request.Query["endDateTime"], out var to))
            {
                return Results.Json(new { error = new { code = "ErrorInvalidParameter", message = "startDateTime and endDateTime are required." } }, statusCode: 400);
            }

            // The Prefer: outlook.timezone header, $select, $top and paging that Graph honours are
            // ignored here: every overlapping item comes back in one response, with its times in
            // UTC.
            var items = CalendarItem.Read(_itemsPath, from, to).Select(item => new JsonObject
            {
                ["id"] = item.Id,
                ["subject"] = item.Subject,
                ["isAllDay"] = item.IsAllDay,
                ["categories"] = new JsonArray(item.Categories.Select(c => (JsonNode)c).ToArray()),
                ["location"] = new JsonObject { ["displayName"] = item.Location },
                ["start"] = GraphTime(item.IsAllDay ? item.StartDate : item.Start),
                ["end"] = GraphTime(item.IsAllDay ? item.EndDate : item.End),
            });
            return Results.Text(new JsonObject { ["value"] = new JsonArray(items.ToArray()) }.ToJsonString(), "application/json");
        }

        private async Task PostExchangeWebService(HttpContext context)
        {
            // Only Basic authentication with the one user name and password given at start is
            // accepted; with no user name given, every request gets 401.
            if (!IsExchangeUser(context.Request.Headers.Authorization.ToString()))
            {
                context.Response.StatusCode = 401;
                context.Response.Headers.WWWAuthenticate = "Basic realm=\"127.0.0.1\"";
                return;
            }

            var request = await XDocument.LoadAsync(context.Request.Body, LoadOptions.None, CancellationToken.None);
            var view = request.Descendants(Messages + "FindItem").Elements(Messages + "CalendarView").FirstOrDefault();
            var folder = (string)request.Descendants(Types + "DistinguishedFolderId").FirstOrDefault()?.Attribute("Id");
            // Only FindItem with a CalendarView on the distinguished calendar folder is answered;
            // any other request gets a bare 400 with no SOAP body, where Exchange would answer in
            // SOAP.
            if (view == null || folder != "calendar")
            {
                context.Response.StatusCode = 400;
                return;
            }

            var items = CalendarItem.Read(_itemsPath, ParseExchangeTime((string)view.Attribute("StartDate")), ParseExchangeTime((string)view.Attribute("EndDate")));
            var maxEntries = (int?)view.Attribute("MaxEntriesReturned") ?? int.MaxValue;
            var response = new XElement(Soap + "Envelope",
                new XAttribute(XNamespace.Xmlns + "s", Soap), new XAttribute(XNamespace.Xmlns + "m", Messages), new XAttribute(XNamespace.Xmlns + "t", Types),
                new XElement(Soap + "Body",
                    new XElement(Messages + "FindItemResponse",
                        new XElement(Messages + "ResponseMessages",
                            new XElement(Messages + "FindItemResponseMessage", new XAttribute("ResponseClass", "Success"),
                                new XElement(Messages + "ResponseCode", "NoError"),
                                new XElement(Messages + "RootFolder",
                                    new XAttribute("TotalItemsInView", items.Count),
                                    new XAttribute("IncludesLastItemInRange", items.Count <= maxEntries),
                                    new XElement(Types + "Items", items.Take(maxEntries).Select(ExchangeCalendarItem))))))));
            context.Response.ContentType = "text/xml; charset=utf-8";
            await context.Response.WriteAsync(response.ToString(SaveOptions.DisableFormatting));
        }

        private static XElement ExchangeCalendarItem(CalendarItem item)
        {
            return new XElement(Types + "CalendarItem",
                new XElement(Types + "ItemId", new XAttribute("Id", item.Id)),
                new XElement(Types + "Subject", item.Subject),
                item.Categories.Length == 0 ? null : new XElement(Types + "Categories", item.Categories.Select(c => new XElement(Types + "String", c))),
                new XElement(Types + "Start", XmlConvert.ToString(item.Start, XmlDateTimeSerializationMode.Utc)),
                new XElement(Types + "End", XmlConvert.ToString(item.End, XmlDateTimeSerializationMode.Utc)),
                new XElement(Types + "IsAllDayEvent", item.IsAllDay),
                item.Location.Length == 0 ? null : new XElement(Types + "Location", item.Location));
        }

        private bool IsExchangeUser(string authorization)
        {
            if (_username == null || !authorization.StartsWith("Basic ", StringComparison.Ordinal))
            {
                return false;
            }

            return Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6))) == _username + ":" + _password;
        }

        // Graph gives a time of day in UTC; an all-day item's dates stand as they are.
        private static JsonObject GraphTime(DateTime time)
        {
            return new JsonObject { ["dateTime"] = time.ToString("yyyy-MM-ddTHH:mm:ss.fffffff", CultureInfo.InvariantCulture), ["timeZone"] = "UTC" };
        }

        private static bool TryParseTime(string text, out DateTime utc)
        {
            var parsed = DateTimeOffset.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var time);
            utc = time.UtcDateTime;
            return parsed;
        }

        // A time without an offset is read in this machine's time zone, the stand-in mailbox's.
        private static DateTime ParseExchangeTime(string text)
        {
            return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal | DateTimeStyles.AdjustToUniversal);
        }

        /// <summary>Waits until the program is asked to stop (Ctrl+C, SIGTERM).</summary>
        public Task WaitForShutdownAsync()
        {
            return _application.WaitForShutdownAsync();
        }

        public async ValueTask DisposeAsync()
        {
            await _application.DisposeAsync();
        }
    }
}
