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
    public interface IOutlookContext
    {
        void AddAppointmentItem(OutlookAppointmentItem appointmentItem);
        IAddInInfo AddInInfo { get; }
        IAppointmentContext CurrentAppointmentContext { get; }
        OutlookProfile CurrentProfile { get; }
        OlExchangeConnectionMode ExchangeConnectionMode { get; }
        OutlookAppointmentItem FindOpenAppointment(Func<OutlookAppointmentItem, bool> predicate);
        T Get<T>(string key);
        string GetEnvironmentDebugInfo();
        ServerDefinedConfiguration GetServerDefinedConfiguration();
        OfficeVersion OfficeVersion { get; }
        IWin32Window OutlookWindow { get; }
        object this[string key] { set; }
    }
}
