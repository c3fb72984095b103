using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Outlook;
using QuabeLio.Descriptors;
using QuabeLio.Mapi;
using Tallerel;

namespace QuabeLio
{
    /// <summary>
    /// The version-independent part of an appointment wrapper: reads the native item, describes it for the booking
    /// server and relays its window's events; the derived class supplies what differs between Outlook versions.
    /// </summary>
    public abstract class OutlookAppointmentItemBase<T> : OutlookAppointmentItem where T : class, AppointmentItem
    {
        private const int MAPI_ACCESS_MODIFY = 0x1;
        private static readonly Guid applicationGuid = Guid.NewGuid();
        private readonly DateTime _originalStartDate;
        private readonly OutlookAppointmentItem _masterAppointment;
        private string _itemOwnerAddress;
        private bool _disposed;

        /// <summary>A master appointment is given for an occurrence or exception, which starts originally at originalStartDate.</summary>
        protected OutlookAppointmentItemBase(T item, IOutlookContext outlookContext, DateTime originalStartDate, OutlookAppointmentItem masterAppointment)
        {
            Item = item;
            OutlookContext = outlookContext;
            _originalStartDate = originalStartDate;
            _masterAppointment = masterAppointment;
        }

        public new T Item { get; private set; }
        protected override object NativeItem { get { return Item; } }
        protected IOutlookContext OutlookContext { get; private set; }
        /// <summary>Identifies this run of the add-in in the wrappers' event arguments.</summary>
        protected Guid ApplicationGuid { get { return applicationGuid; } }
        /// <summary>False once the item has been released.</summary>
        protected bool SafeToCOMInteract { get { return !_disposed; } }

        public override DateTime Start { get { return Item.Start; } }
        public override DateTime End { get { return Item.End; } }
        public override string EntryID { get { return Item.EntryID; } }
        public override string GlobalAppointmentID { get { return GetGlobalAppointmentID(); } }
        public override MeetingStatus MeetingStatus { get { return (MeetingStatus)Item.MeetingStatus; } }
        public override object Parent { get { return _masterAppointment ?? this; } }
        public bool Saved { get { return Item.Saved; } }

        public override RecurrenceState RecurrenceState
        {
            get
            {
                if (_masterAppointment != null)
                    return Start == _originalStartDate ? RecurrenceState.Occurrence : RecurrenceState.Exception;
                return Item.IsRecurring ? RecurrenceState.Master : RecurrenceState.NotRecurring;
            }
        }

        /// <summary>Whether the current user may change the item (MAPI_ACCESS_MODIFY in PR_ACCESS).</summary>
        public override bool HasModifyPermission
        {
            get { return (LookupMapiProperty(PropTag.PR_ACCESS) & MAPI_ACCESS_MODIFY) != 0; }
        }

        /// <summary>The DN of the mailbox whose calendar holds the item, from the calendar's store entry id.</summary>
        protected string ItemOwnerAddress
        {
            get { return _itemOwnerAddress ?? (_itemOwnerAddress = Utils.ParseLegacyExchangeDistinguishedNameFromStoreEntryId(GetCalendarStoreID())); }
        }

        public override AppointmentDescriptor ToFullDescriptor(bool includeFreeBusy = false)
        {
            return new AppointmentDescriptor
            {
                GlobalAppointmentId = GlobalAppointmentID,
                EntryId = EntryID,
                Subject = Item.Subject,
                Location = Item.Location,
                Period = new DateTimeRangeWithZone(Start, End, GetNativeStartTimeZone(), GetNativeEndTimeZone()),
                MeetingStatus = MeetingStatus,
                IsMeetingInvitation = IsInvitation,
                Owner = GetAppointmentOwner(includeFreeBusy),
                Organizer = GetAppointmentOrganizer(),
                Participants = ParticipantResolver.Create(OutlookContext).GetAppointmentParticipants(this, includeFreeBusy)
            };
        }

        /// <summary>Reads a property of the item by name (late bound on a COM object).</summary>
        protected TValue GetProperty<TValue>(string propertyName)
        {
            return (TValue)Item.GetType().InvokeMember(propertyName, BindingFlags.GetProperty | BindingFlags.Public | BindingFlags.Instance, null, Item, null);
        }

        /// <summary>Releases the item; the count of references left is reported to ReferenceCountAfterRelease.</summary>
        public override void Dispose()
        {
            if (_disposed)
                return;
            _disposed = true;
            ReferenceCountAfterRelease(Item.IsComObject() ? Marshal.ReleaseComObject(Item) : 0);
        }

        protected abstract string GetCalendarEntryID();
        protected abstract string GetCalendarStoreID();
        protected abstract string GetGlobalAppointmentID();
        protected abstract TimeZoneInfo GetNativeEndTimeZone();
        protected abstract TimeZoneInfo GetNativeStartTimeZone();
        protected abstract TReturn LookupMapiProperty<TReturn>(SPropValuePropTag<TReturn> property);
        protected abstract BinaryPropertyValue LookupMapiProperty(BinaryPropTag property);
        protected abstract void ReferenceCountAfterRelease(int referenceCount);
        protected abstract OutlookAppointmentItem WrapNativeExceptionItem(object item, DateTime originalStartTime, OutlookAppointmentItem masterAppointment);
        protected abstract OutlookAppointmentItem WrapNativeItem(object item, bool registerEvents);
    }
}
