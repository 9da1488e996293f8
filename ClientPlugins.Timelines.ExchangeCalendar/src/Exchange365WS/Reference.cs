// The service reference to the Exchange web service (EWS), written by hand: the FindItem operation and only the
// members of its request and response that the plug-in names, serialized as the service's SOAP 1.1 messages.
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace Exchange365WS
{
    /// <summary>
    /// XML namespaces of the two schemas: operation elements belong to Messages and data types to
    /// Types, and each contract below picks one.
    /// </summary>
    internal static class Namespaces
    {
        public const string Messages = "http://schemas.microsoft.com/exchange/services/2006/messages";
        public const string Types = "http://schemas.microsoft.com/exchange/services/2006/types";
    }

    /// <summary>
    /// XmlSerializerFormat makes WCF serialize with XmlSerializer, so the Xml attributes on the
    /// types below decide the wire format.
    /// </summary>
    [ServiceContract(Namespace = Namespaces.Messages)]
    [XmlSerializerFormat]
    public interface ExchangeServicePortType
    {
        /// <summary>
        /// The action, the messages namespace plus /FindItem, is sent as the SOAP action;
        /// ReplyAction "*" accepts a reply with any action.
        /// </summary>
        [OperationContract(Action = Namespaces.Messages + "/FindItem", ReplyAction = "*")]
        FindItemResponse FindItem(FindItemRequest request);
    }

    /// <summary>
    /// Proxy over ClientBase: the caller supplies the binding and endpoint address, and each call
    /// goes through the base class's channel.
    /// </summary>
    public class ExchangeServicePortTypeClient : ClientBase<ExchangeServicePortType>, ExchangeServicePortType
    {
        public ExchangeServicePortTypeClient(Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
        }

        public FindItemResponse FindItem(FindItemRequest request)
        {
            // Blocks until the reply arrives; a SOAP fault or transport error comes back as an
            // exception from the channel.
            return Channel.FindItem(request);
        }
    }

    /// <summary>
    /// Unwrapped, so the FindItem body member is written as the body's only child, while the other
    /// fields travel as SOAP headers in the types namespace.
    /// </summary>
    [MessageContract(IsWrapped = false)]
    public class FindItemRequest
    {
        [MessageHeader(Namespace = Namespaces.Types)]
        public ExchangeImpersonationType ExchangeImpersonation;

        [MessageHeader(Namespace = Namespaces.Types)]
        public MailboxCultureType MailboxCulture;

        [MessageHeader(Namespace = Namespaces.Types)]
        public RequestServerVersion RequestVersion;

        [MessageHeader(Namespace = Namespaces.Types)]
        public TimeZoneContextType TimeZoneContext;

        /// <summary>
        /// An enum cannot be null, so this header always holds a value, Seconds unless set.
        /// </summary>
        [MessageHeader(Namespace = Namespaces.Types)]
        public DateTimePrecisionType DateTimePrecision;

        [MessageHeader(Namespace = Namespaces.Types)]
        public ManagementRoleType ManagementRole;

        [MessageBodyMember(Namespace = Namespaces.Messages, Order = 0)]
        public FindItemType FindItem;

        /// <summary>
        /// Leaves every header and the body null; the public fields or the other constructor fill
        /// them.
        /// </summary>
        public FindItemRequest()
        {
        }

        public FindItemRequest(ExchangeImpersonationType exchangeImpersonation, MailboxCultureType mailboxCulture, RequestServerVersion requestVersion, TimeZoneContextType timeZoneContext, DateTimePrecisionType dateTimePrecision, ManagementRoleType managementRole, FindItemType findItem)
        {
            ExchangeImpersonation = exchangeImpersonation;
            MailboxCulture = mailboxCulture;
            RequestVersion = requestVersion;
            TimeZoneContext = timeZoneContext;
            DateTimePrecision = dateTimePrecision;
            ManagementRole = managementRole;
            FindItem = findItem;
        }
    }

    [MessageContract(IsWrapped = false)]
    public class FindItemResponse
    {
        /// <summary>
        /// Maps the body element FindItemResponse to FindItemResponse1, since C# forbids a member
        /// named like its enclosing class.
        /// </summary>
        [MessageBodyMember(Name = "FindItemResponse", Namespace = Namespaces.Messages, Order = 0)]
        public FindItemResponseType FindItemResponse1;
    }

    /// <summary>
    /// The header types have no members, so a header that is set is written as an empty element.
    /// </summary>
    [XmlType(Namespace = Namespaces.Types)]
    public class ExchangeImpersonationType
    {
    }

    [XmlType(Namespace = Namespaces.Types)]
    public class MailboxCultureType
    {
    }

    [XmlType(Namespace = Namespaces.Types)]
    public class RequestServerVersion
    {
    }

    [XmlType(Namespace = Namespaces.Types)]
    public class TimeZoneContextType
    {
    }

    [XmlType(Namespace = Namespaces.Types)]
    public class ManagementRoleType
    {
    }

    [XmlType(Namespace = Namespaces.Types)]
    public enum DateTimePrecisionType
    {
        Seconds,
        Milliseconds,
    }

    [XmlType(Namespace = Namespaces.Messages)]
    public class FindItemType
    {
        [XmlElement(Order = 0)]
        public ItemResponseShapeType ItemShape;

        /// <summary>
        /// Typed object but mapped only to CalendarViewType, which is written as a CalendarView
        /// element; XmlSerializer throws for any other type.
        /// </summary>
        [XmlElement("CalendarView", typeof(CalendarViewType), Order = 1)]
        public object Item;

        /// <summary>
        /// Written as an array element whose entries are DistinguishedFolderId elements in the
        /// types namespace; only DistinguishedFolderIdType entries are mapped.
        /// </summary>
        [XmlArray(Order = 2)]
        [XmlArrayItem("DistinguishedFolderId", typeof(DistinguishedFolderIdType), Namespace = Namespaces.Types, IsNullable = false)]
        public BaseFolderIdType[] ParentFolderIds;

        /// <summary>
        /// Written as an attribute on every request; left unset it is Shallow, the enum's first
        /// value.
        /// </summary>
        [XmlAttribute]
        public ItemQueryTraversalType Traversal;
    }

    [XmlType(Namespace = Namespaces.Types)]
    public class ItemResponseShapeType
    {
        /// <summary>
        /// Left unset, the base shape is IdOnly, the enum's first value.
        /// </summary>
        public DefaultShapeNamesType BaseShape;
    }

    [XmlType(Namespace = Namespaces.Types)]
    public enum DefaultShapeNamesType
    {
        IdOnly,
        Default,
        AllProperties,
    }

    [XmlType(Namespace = Namespaces.Types)]
    public class CalendarViewType
    {
        /// <summary>
        /// XmlSerializer writes this attribute only while MaxEntriesReturnedSpecified is true; the
        /// flag itself is never written, so a count set without the flag is left out.
        /// </summary>
        [XmlAttribute]
        public int MaxEntriesReturned;

        [XmlIgnore]
        public bool MaxEntriesReturnedSpecified;

        /// <summary>
        /// XmlSerializer writes these DateTime attributes by their Kind: UTC with a trailing Z,
        /// local with its offset, unspecified with neither.
        /// </summary>
        [XmlAttribute]
        public DateTime StartDate;

        [XmlAttribute]
        public DateTime EndDate;
    }

    /// <summary>
    /// XmlInclude tells the serializer of the derived type; since the base is abstract, every
    /// folder id is a DistinguishedFolderIdType instance.
    /// </summary>
    [XmlInclude(typeof(DistinguishedFolderIdType))]
    [XmlType(Namespace = Namespaces.Types)]
    public abstract class BaseFolderIdType
    {
    }

    [XmlType(Namespace = Namespaces.Types)]
    public class DistinguishedFolderIdType : BaseFolderIdType
    {
        [XmlAttribute]
        public DistinguishedFolderIdNameType Id;
    }

    [XmlType(Namespace = Namespaces.Types)]
    public enum DistinguishedFolderIdNameType
    {
        /// <summary>
        /// Lower case because XmlSerializer writes the member name itself as the attribute value.
        /// </summary>
        calendar,
    }

    [XmlType(Namespace = Namespaces.Types)]
    public enum ItemQueryTraversalType
    {
        Shallow,
        SoftDeleted,
        Associated,
    }

    [XmlType(Namespace = Namespaces.Messages)]
    public class FindItemResponseType
    {
        public ArrayOfResponseMessagesType ResponseMessages;
    }

    [XmlType(Namespace = Namespaces.Messages)]
    public class ArrayOfResponseMessagesType
    {
        /// <summary>
        /// Only FindItemResponseMessage elements are mapped, each read as
        /// FindItemResponseMessageType; XmlSerializer skips other elements here.
        /// </summary>
        [XmlElement("FindItemResponseMessage", typeof(FindItemResponseMessageType))]
        public ResponseMessageType[] Items;
    }

    [XmlInclude(typeof(FindItemResponseMessageType))]
    [XmlType(Namespace = Namespaces.Messages)]
    public class ResponseMessageType
    {
        public string MessageText;

        public string ResponseCode;

        /// <summary>
        /// When a reply lacks this attribute, ResponseClass stays at Success, the enum's first
        /// value.
        /// </summary>
        [XmlAttribute]
        public ResponseClassType ResponseClass;
    }

    [XmlType(Namespace = Namespaces.Types)]
    public enum ResponseClassType
    {
        Success,
        Warning,
        Error,
    }

    [XmlType(Namespace = Namespaces.Messages)]
    public class FindItemResponseMessageType : ResponseMessageType
    {
        /// <summary>
        /// RootFolder.Item holds an ArrayOfRealItemsType when the Items element is present, else
        /// null.
        /// </summary>
        public FindItemParentType RootFolder;
    }

    [XmlType(Namespace = Namespaces.Types)]
    public class FindItemParentType
    {
        [XmlElement("Items", typeof(ArrayOfRealItemsType))]
        public object Item;
    }

    [XmlType(Namespace = Namespaces.Types)]
    public class ArrayOfRealItemsType
    {
        /// <summary>
        /// Only CalendarItem elements are mapped, so every entry read here is a CalendarItemType.
        /// </summary>
        [XmlElement("CalendarItem", typeof(CalendarItemType))]
        public ItemType[] Items;
    }

    [XmlInclude(typeof(CalendarItemType))]
    [XmlType(Namespace = Namespaces.Types)]
    public class ItemType
    {
        public ItemIdType ItemId;

        public string Subject;

        /// <summary>
        /// Each category is a String child element; without a Categories element the array stays
        /// null.
        /// </summary>
        [XmlArrayItem("String", IsNullable = false)]
        public string[] Categories;
    }

    [XmlType(Namespace = Namespaces.Types)]
    public class ItemIdType
    {
        [XmlAttribute]
        public string Id;
    }

    [XmlType(Namespace = Namespaces.Types)]
    public class CalendarItemType : ItemType
    {
        /// <summary>
        /// These are value types: a missing IsAllDayEvent reads as false, and a missing Start or
        /// End as DateTime.MinValue.
        /// </summary>
        public DateTime Start;

        public DateTime End;

        public bool IsAllDayEvent;

        public string Location;
    }
}
