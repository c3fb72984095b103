// Stands in for the Outlook primary interop assembly: the declarations the add-in and its host use.
using System;
using System.Collections;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Outlook
{
    public delegate void ItemsEvents_ItemAddEventHandler(object Item);
    public delegate void ItemsEvents_ItemChangeEventHandler(object Item);
    public delegate void MAPIFolderEvents_12_BeforeItemMoveEventHandler(object Item, MAPIFolder MoveTo, ref bool Cancel);
    public delegate void ItemEvents_10_SendEventHandler(ref bool Cancel);
    public delegate void ItemEvents_10_WriteEventHandler(ref bool Cancel);

    public interface _MailItem
    {
        Attachments Attachments { get; }
        string Body { get; set; }
        OlBodyFormat BodyFormat { get; set; }
        void Send();
        string Subject { get; set; }
        string To { get; set; }
    }

    public interface MailItem : _MailItem
    {
    }

    public interface Account
    {
        string SmtpAddress { get; }
    }

    public interface Accounts
    {
        Account this[object Index] { get; }
    }

    [ComImport, Guid("00063001-0000-0000-C000-000000000046"), CoClass(typeof(ApplicationClass))]
    public interface Application
    {
        Explorer ActiveExplorer();
        object CreateItem(OlItemType ItemType);
        Explorers Explorers { get; }
        Inspectors Inspectors { get; }
        LanguageSettings LanguageSettings { get; }
        NameSpace Session { get; }
    }

    public interface AppointmentItem
    {
        DateTime End { get; set; }
        TimeZone EndTimeZone { get; }
        string EntryID { get; }
        Inspector GetInspector { get; }
        string GlobalAppointmentID { get; }
        bool IsRecurring { get; }
        string Location { get; set; }
        OlMeetingStatus MeetingStatus { get; set; }
        object Parent { get; }
        PropertyAccessor PropertyAccessor { get; }
        Recipients Recipients { get; }
        bool Saved { get; }
        NameSpace Session { get; }
        DateTime Start { get; set; }
        TimeZone StartTimeZone { get; }
        string Subject { get; }
        event ItemEvents_10_SendEventHandler Send;
        event ItemEvents_10_WriteEventHandler Write;
        event ItemEvents_10_CloseEventHandler Close;
        event ItemEvents_10_PropertyChangeEventHandler PropertyChange;
    }

    public interface Attachment
    {
    }

    public interface ContactItem
    {
        string CompanyName { get; }
        string FirstName { get; }
        string LastName { get; }
    }

    public interface ExchangeUser
    {
        string CompanyName { get; }
        string FirstName { get; }
        string LastName { get; }
        string PrimarySmtpAddress { get; }
    }

    public interface Explorer
    {
        void Activate();
        CommandBars CommandBars { get; }
        MAPIFolder CurrentFolder { get; }
        NameSpace Session { get; }
        event ExplorerEvents_10_BeforeFolderSwitchEventHandler BeforeFolderSwitch;
        event ExplorerEvents_10_BeforeItemPasteEventHandler BeforeItemPaste;
    }

    public interface Explorers
    {
        int Count { get; }
        Explorer this[object Index] { get; }
        event ExplorersEvents_NewExplorerEventHandler NewExplorer;
    }

    public interface Folders : IEnumerable
    {
    }

    public interface Inspector
    {
        object CurrentItem { get; }
        event InspectorEvents_10_ActivateEventHandler Activate;
        event InspectorEvents_10_DeactivateEventHandler Deactivate;
        event InspectorEvents_CloseEventHandler Close;
    }

    public interface Inspectors
    {
        event InspectorsEvents_NewInspectorEventHandler NewInspector;
    }

    public interface Items : IEnumerable
    {
        object Find(string Filter);
        Items Restrict(string Filter);
        event ItemsEvents_ItemAddEventHandler ItemAdd;
        event ItemsEvents_ItemChangeEventHandler ItemChange;
    }

    public interface MAPIFolder
    {
        OlItemType DefaultItemType { get; }
        string EntryID { get; }
        string FolderPath { get; }
        Items Items { get; }
        object MAPIOBJECT { get; }
        Store Store { get; }
        string StoreID { get; }
        event MAPIFolderEvents_12_BeforeItemMoveEventHandler BeforeItemMove;
    }

    public interface NameSpace
    {
        Accounts Accounts { get; }
        Recipient CreateRecipient(string RecipientName);
        Recipient CurrentUser { get; }
        OlExchangeConnectionMode ExchangeConnectionMode { get; }
        Folders Folders { get; }
        AddressEntry GetAddressEntryFromID(string ID);
        MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType);
        Recipient GetRecipientFromID(string EntryID);
    }

    /// <summary>
    /// These enums and the interfaces above declare only the members the add-in uses, with
    /// Outlook's values, while Outlook's own types carry many more members.
    /// </summary>
    public enum OlAttachmentType
    {
        olByValue = 1,
    }

    public enum OlBodyFormat
    {
        olFormatPlain = 1,
    }

    public enum OlDefaultFolders
    {
        olFolderDeletedItems = 3,
        olFolderSentMail = 5,
        olFolderCalendar = 9,
        olFolderContacts = 10,
    }

    public enum OlDisplayType
    {
        olUser = 0,
        olRemoteUser = 6,
    }

    public enum OlExchangeConnectionMode
    {
        olNoExchange = 0,
        olOffline = 100,
        olCachedOffline = 200,
        olDisconnected = 300,
        olCachedDisconnected = 400,
        olOnline = 800,
    }

    public enum OlExchangeStoreType
    {
        olPrimaryExchangeMailbox = 0,
        olNotExchange = 3,
    }

    public enum OlItemType
    {
        olMailItem = 0,
        olAppointmentItem = 1,
        olContactItem = 2,
    }

    public enum OlMeetingStatus
    {
        olNonMeeting = 0,
        olMeeting = 1,
        olMeetingReceived = 3,
        olMeetingReceivedAndCanceled = 7,
    }

    public enum OlResponseStatus
    {
        olResponseNone = 0,
        olResponseAccepted = 3,
    }

    public enum OlTrackingStatus
    {
        olTrackingNone = 0,
        olTrackingDelivered = 1,
    }

    public interface PropertyAccessor
    {
        string BinaryToString(object Value);
        object GetProperty(string SchemaName);
    }

    public interface Recipient
    {
        string Address { get; }
        AddressEntry AddressEntry { get; }
        string EntryID { get; }
        OlResponseStatus MeetingResponseStatus { get; }
        string Name { get; }
        PropertyAccessor PropertyAccessor { get; }
        bool Resolve();
        bool Resolved { get; }
        bool Sendable { get; }
        OlTrackingStatus TrackingStatus { get; }
    }

    public interface Recipients
    {
        Recipient Add(string Name);
        int Count { get; }
        void Remove(int Index);
        Recipient this[object Index] { get; }
    }

    public interface Selection
    {
        int Count { get; }
        object this[object Index] { get; }
    }

    public interface Store
    {
        OlExchangeStoreType ExchangeStoreType { get; }
    }

    public interface TimeZone
    {
        string ID { get; }
    }

    /// <summary>`new Application()` binds to the running Outlook, which the host sets in <see cref="Running"/> at start.</summary>
    public class ApplicationClass : Application
    {
        public static Application Running;

        private static Application App
        {
            // When the host has not set Running, every call throws a COMException here, whereas
            // creating Outlook's Application object starts Outlook if it is not already running.
            get { return Running ?? throw new COMException("Outlook is not running", unchecked((int)0x800401E3)); }
        }

        public Explorer ActiveExplorer() { return App.ActiveExplorer(); }
        public object CreateItem(OlItemType ItemType) { return App.CreateItem(ItemType); }
        public Explorers Explorers { get { return App.Explorers; } }
        public Inspectors Inspectors { get { return App.Inspectors; } }
        public LanguageSettings LanguageSettings { get { return App.LanguageSettings; } }
        public NameSpace Session { get { return App.Session; } }
    }
}
