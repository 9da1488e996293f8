/*
 * Fetches calendar items from an Exchange Web Services endpoint through a generated SOAP client.
 * GetCalendarItems builds a transport-secured binding with basic credentials for the static
 * Address. It wraps the requested date range in a calendar view and hands both to
 * ExchangeCalendarItemView. That method issues one FindItem call against the calendar folder and
 * unwraps the first response message. Address is shared static state, so the value it holds at
 * call time is the endpoint used.
 */
using Exchange365WS;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

namespace ClientPlugins.Timelines.ExchangeCalendar.LegacyApi
{
    public class ExchangeCalendarService
    {
        public const string AddressSettingKey = "ExchangeCalendar.ExchangeWebServiceAddress";

        public const string DefaultAddress = "https://webmail.example/ews/exchange.asmx";

        // The service's address: the default unless the setting names another (set when the plug-in loads).
        public static string Address { get; set; } = DefaultAddress;

        public static IEnumerable<CalendarItemType> GetCalendarItems(string username, string password, DateTime from, DateTime to)
        {
            var uri = new Uri(Address);

            var basicHttpBinding = new BasicHttpBinding();
            // Transport mode needs an https address, and with Basic credentials the username and
            // password set below travel in the HTTP authorization header over that channel.
            basicHttpBinding.Security.Mode = BasicHttpSecurityMode.Transport;
            basicHttpBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;

            var endpointAddress = new EndpointAddress(uri);

            var client = new ExchangeServicePortTypeClient(basicHttpBinding, endpointAddress);
            client.ClientCredentials.UserName.UserName = username;
            client.ClientCredentials.UserName.Password = password;            

            // At most 2000 items come back; MaxEntriesReturnedSpecified must be true or the
            // serializer leaves the cap out of the request.
            var calendarViewType = new CalendarViewType
            {
                StartDate = from,
                EndDate   = to,
                MaxEntriesReturned = 2000,
                MaxEntriesReturnedSpecified = true
            };

            return ExchangeCalendarItemView(client, calendarViewType);
        }


        private static IEnumerable<CalendarItemType> ExchangeCalendarItemView(ExchangeServicePortTypeClient client,
                                                                              CalendarViewType calendarView)
        {
            var findItemType = new FindItemType
            {
                ParentFolderIds = new BaseFolderIdType[] { new DistinguishedFolderIdType { Id = DistinguishedFolderIdNameType.calendar } },
                Traversal = ItemQueryTraversalType.Shallow,
                ItemShape = new ItemResponseShapeType
                {
                    BaseShape = DefaultShapeNamesType.AllProperties
                },
                Item = calendarView,
            };

            var response = client.FindItem(new FindItemRequest(null, null, null, null, DateTimePrecisionType.Seconds, null, findItemType));
            // Only the first response message is read, as the request names a single folder.
            var message = response.FindItemResponse1.ResponseMessages.Items[0];
            // Any class other than Success, warnings included, becomes an exception carrying the
            // response code and text.
            if (message.ResponseClass != ResponseClassType.Success)
            {
                throw new Exception(string.Format("{0}, {1}", message.ResponseCode, message.MessageText));
            }

            var result = (FindItemResponseMessageType)message;
            var rootFolder = (ArrayOfRealItemsType) result.RootFolder.Item;
            // A range with no appointments yields an empty array rather than null; Cast is
            // deferred, so a non-calendar item would fail only when enumerated.
            return rootFolder.Items!=null ? rootFolder.Items.Cast<CalendarItemType>() : new CalendarItemType[0];
        }
    }
}
