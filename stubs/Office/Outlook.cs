using Microsoft.Office.Core;
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Microsoft.Office.Interop.Outlook
{
    public interface _MailItem
    {
        Attachments Attachments { get; }
        string Body { get; set; }
        OlBodyFormat BodyFormat { get; set; }
        void Send();
        string Subject { get; set; }
        string To { get; set; }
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
        LanguageSettings LanguageSettings { get; }
        NameSpace Session { get; }
    }

    public interface AppointmentItem
    {
        DateTime End { get; }
        TimeZone EndTimeZone { get; }
        string EntryID { get; }
        string GlobalAppointmentID { get; }
        OlMeetingStatus MeetingStatus { get; set; }
        object Parent { get; }
        PropertyAccessor PropertyAccessor { get; }
        Recipients Recipients { get; }
        NameSpace Session { get; }
        DateTime Start { get; }
        TimeZone StartTimeZone { get; }
        string Subject { get; }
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
        NameSpace Session { get; }
    }

    public interface Explorers
    {
        int Count { get; }
        Explorer this[object Index] { get; }
    }

    public interface Folders : IEnumerable
    {
    }

    public interface Inspector
    {
        object CurrentItem { get; }
    }

    public interface Items : IEnumerable
    {
        object Find(string Filter);
        Items Restrict(string Filter);
    }

    public interface MailItem : _MailItem
    {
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

    public enum OlAttachmentType
    {
        olByValue,
    }

    public enum OlBodyFormat
    {
        olFormatPlain,
    }

    public enum OlDefaultFolders
    {
        olFolderCalendar,
        olFolderContacts,
    }

    public enum OlDisplayType
    {
        olRemoteUser,
        olUser,
    }

    public enum OlExchangeConnectionMode
    {
        olCachedDisconnected,
        olCachedOffline,
        olDisconnected,
        olNoExchange,
        olOffline,
        olOnline,
    }

    public enum OlExchangeStoreType
    {
        olNotExchange,
    }

    public enum OlItemType
    {
        olAppointmentItem,
        olMailItem,
    }

    public enum OlMeetingStatus
    {
        olMeeting,
        olMeetingReceived,
        olMeetingReceivedAndCanceled,
    }

    public enum OlResponseStatus
    {
        olResponseNone = 0,
        olResponseAccepted = 3,
    }

    public enum OlTrackingStatus
    {
        olTrackingNone,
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
}

namespace Microsoft.Office.Interop.Outlook
{
    public class ApplicationClass : Application
    {
        public Explorer ActiveExplorer() { throw new NotImplementedException(); }
        public object CreateItem(OlItemType ItemType) { throw new NotImplementedException(); }
        public Explorers Explorers { get { throw new NotImplementedException(); } }
        public LanguageSettings LanguageSettings { get { throw new NotImplementedException(); } }
        public NameSpace Session { get { throw new NotImplementedException(); } }
    }
}
