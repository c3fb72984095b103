using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using QuabeLio.Booking;
using QuabeLio.Descriptors;
using QuabeLio.Mapi;
using QuabeLio.Net;
using QuabeLio.UI;
using QuabeLio.Web;
using Tallerel;
using Tallerel.Interchange;
using Tallerel.Processing;

namespace QuabeLio
{
    public abstract class OutlookAppointmentItem
    {
        public void Dispose() { throw new NotImplementedException(); }
        public DateTime End { get; }
        public string EntryID { get; }
        public AppointmentId GetAppointmentId() { throw new NotImplementedException(); }
        public abstract ParticipantDescriptor GetAppointmentOrganizer();
        public abstract ParticipantDescriptor GetAppointmentOwner(bool includeFreeBusy);
        public string GlobalAppointmentID { get; }
        public bool HasModifyPermission { get; }
        public bool IsCancelled { get; }
        public bool IsInvitation { get; }
        public object Item { get; }
        public MeetingStatus MeetingStatus { get; }
        public void OnAddedToCalendar() { throw new NotImplementedException(); }
        public void OnChangedInCalendar() { throw new NotImplementedException(); }
        public object Parent { get; }
        public RecurrenceState RecurrenceState { get; }
        public DateTime Start { get; }
        public AppointmentDescriptor ToFullDescriptor() { throw new NotImplementedException(); }
    }
}
