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
    public abstract class OutlookAppointmentItemBase<T> : OutlookAppointmentItem
    {
        protected OutlookAppointmentItemBase(T item, IOutlookContext outlookContext, DateTime originalStartDate, OutlookAppointmentItem masterAppointment) { }
        protected Guid ApplicationGuid { get; }
        protected abstract string GetCalendarEntryID();
        protected abstract string GetCalendarStoreID();
        protected abstract string GetGlobalAppointmentID();
        protected abstract TimeZoneInfo GetNativeEndTimeZone();
        protected abstract TimeZoneInfo GetNativeStartTimeZone();
        protected TValue GetProperty<TValue>(string propertyName) { throw new NotImplementedException(); }
        public T Item { get; }
        protected string ItemOwnerAddress { get; }
        protected abstract TReturn LookupMapiProperty<TReturn>(SPropValuePropTag<TReturn> property);
        protected abstract BinaryPropertyValue LookupMapiProperty(BinaryPropTag property);
        protected void OnActivated(AppointmentItemEventArgs e) { throw new NotImplementedException(); }
        protected void OnClosed(AppointmentItemEventArgs e) { throw new NotImplementedException(); }
        protected void OnClosing(CancelableAppointmentItemEventArgs e) { throw new NotImplementedException(); }
        protected void OnDeactivated(AppointmentItemEventArgs e) { throw new NotImplementedException(); }
        protected void OnItemSend() { throw new NotImplementedException(); }
        protected void OnItemWrite() { throw new NotImplementedException(); }
        protected void OnPropertyChanged(PropertyChangedEventArgs e) { throw new NotImplementedException(); }
        protected IOutlookContext OutlookContext { get; }
        protected abstract void ReferenceCountAfterRelease(int referenceCount);
        protected bool SafeToCOMInteract { get; }
        public bool Saved { get; }
        protected abstract OutlookAppointmentItem WrapNativeExceptionItem(object item, DateTime originalStartTime, OutlookAppointmentItem masterAppointment);
        protected abstract OutlookAppointmentItem WrapNativeItem(object item, bool registerEvents);
    }
}
