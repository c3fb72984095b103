/*
 * The shared view of the running Outlook that the add-in's parts use; for example, Connectivity
 * reads CurrentProfile.UserDistinguishedName through it to authenticate.
 */
using System;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;

namespace QuabeLio
{
    /// <summary>What the add-in's parts share about the running Outlook: profile, versions, open appointments, shared objects.</summary>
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
        /// <summary>
        /// The indexer is write-only; the only keyed read the interface offers is Get&lt;T&gt;.
        /// </summary>
        object this[string key] { set; }
    }
}
