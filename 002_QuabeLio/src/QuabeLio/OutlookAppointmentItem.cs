/*
 * Declares the face that the booking code sees of an Outlook appointment. Times, ids, meeting
 * state, recurrence and permissions are abstract reads, and the descriptor builders and Dispose
 * are left to derived wrappers. The events are raised only through the protected On methods,
 * except the two calendar events, which outside code raises through the public methods.
 * IsInvitation and IsCancelled are worked out from MeetingStatus alone.
 */
using System;
using System.ComponentModel;
using QuabeLio.Descriptors;

namespace QuabeLio
{
    /// <summary>An Outlook appointment as the add-in sees it, whatever the Outlook version.</summary>
    public abstract class OutlookAppointmentItem : IDisposable
    {
        public event EventHandler AddedToCalendar, ChangedInCalendar, ItemSend, ItemWrite;
        public event EventHandler<AppointmentItemEventArgs> Activated, Deactivated, Closed;
        public event EventHandler<CancelableAppointmentItemEventArgs> Closing;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Returns the native item as a plain object. A derived class can also show a typed Item of
        /// its own.
        /// </summary>
        public object Item { get { return NativeItem; } }
        protected abstract object NativeItem { get; }

        public abstract DateTime Start { get; }
        public abstract DateTime End { get; }
        public abstract string EntryID { get; }
        public abstract string GlobalAppointmentID { get; }
        public abstract MeetingStatus MeetingStatus { get; }
        public abstract RecurrenceState RecurrenceState { get; }
        /// <summary>The master of an occurrence or exception; any other item is its own.</summary>
        public abstract object Parent { get; }
        public abstract bool HasModifyPermission { get; }

        public bool IsInvitation
        {
            // Covers received meetings, cancelled or not; the organizer's own meeting is not an
            // invitation.
            get { return MeetingStatus == MeetingStatus.olMeetingReceived || MeetingStatus == MeetingStatus.olMeetingReceivedAndCanceled; }
        }

        public bool IsCancelled
        {
            // Covers both a meeting that was cancelled and a received meeting that was then
            // cancelled.
            get { return MeetingStatus == MeetingStatus.olMeetingCanceled || MeetingStatus == MeetingStatus.olMeetingReceivedAndCanceled; }
        }

        public AppointmentId GetAppointmentId()
        {
            // Only the global id is filled in; the other members of AppointmentId keep their
            // defaults.
            return new AppointmentId { GlobalAppointmentId = GlobalAppointmentID };
        }

        public abstract ParticipantDescriptor GetAppointmentOrganizer();
        public abstract ParticipantDescriptor GetAppointmentOwner(bool includeFreeBusy);
        public abstract AppointmentDescriptor ToFullDescriptor(bool includeFreeBusy = false);
        public abstract void Dispose();

        /// <summary>The calendar saw this (open) item added; raised instead of a calendar event.</summary>
        public void OnAddedToCalendar() { Raise(AddedToCalendar, EventArgs.Empty); }

        /// <summary>The calendar saw this (open) item change; raised instead of a calendar event.</summary>
        public void OnChangedInCalendar() { Raise(ChangedInCalendar, EventArgs.Empty); }

        protected void OnActivated(AppointmentItemEventArgs e) { Raise(Activated, e); }
        protected void OnDeactivated(AppointmentItemEventArgs e) { Raise(Deactivated, e); }
        protected void OnClosed(AppointmentItemEventArgs e) { Raise(Closed, e); }
        protected void OnClosing(CancelableAppointmentItemEventArgs e) { Raise(Closing, e); }
        protected void OnItemSend() { Raise(ItemSend, EventArgs.Empty); }
        protected void OnItemWrite() { Raise(ItemWrite, EventArgs.Empty); }

        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Copying to a local means a handler removed between the check and the call cannot
            // turn into a null call.
            var handler = PropertyChanged;
            if (handler != null) handler(this, e);
        }

        /// <summary>
        /// Both overloads do nothing when there are no subscribers and always pass this item as the
        /// sender.
        /// </summary>
        private void Raise<TArgs>(EventHandler<TArgs> handler, TArgs e) { if (handler != null) handler(this, e); }
        private void Raise(EventHandler handler, EventArgs e) { if (handler != null) handler(this, e); }
    }
}
