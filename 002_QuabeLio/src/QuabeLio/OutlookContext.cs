/*
 * Keeps the one IOutlookContext that modules and wrappers use. Through it they reach the profile,
 * the Outlook version, a keyed store of values and the appointment windows that are open. Create
 * replaces Current each time it is called. When nothing is set yet but an add-in exists, the
 * Current getter calls Create, so later reads get that same instance. Each read and write of the
 * store or the open-appointment list takes a lock on that collection itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using QuabeLio.Net;
using Tallerel;

namespace QuabeLio
{
    public static class OutlookContext
    {
        private static readonly object marshalSyncRoot = new object();

        private static IOutlookContext current;

        /// <summary>Set by AddInRunner; created on first use too, as the DebugMode setup reads it before the runner starts.</summary>
        public static IOutlookContext Current
        {
            // Null when nothing has been created yet and there is no add-in.
            get { return current ?? (Globals.ThisAddIn == null ? null : Create(Globals.ThisAddIn)); }
            private set { current = value; }
        }

        /// <summary>Held while COM objects of Outlook are released.</summary>
        public static object MarshalSyncRoot { get { return marshalSyncRoot; } }

        internal static IOutlookContext Create(ThisAddIn addIn)
        {
            return Current = new AddInContext(addIn);
        }

        private class AddInContext : IOutlookContext
        {
            private readonly ThisAddIn addIn;
            /// <summary>
            /// Values put in through the indexer and read back through Get.
            /// </summary>
            private readonly Dictionary<string, object> items = new Dictionary<string, object>();
            /// <summary>
            /// Kept in the order the windows opened, which CurrentAppointmentContext relies on.
            /// </summary>
            private readonly List<OutlookAppointmentItem> openAppointments = new List<OutlookAppointmentItem>();

            public AddInContext(ThisAddIn addIn)
            {
                this.addIn = addIn;
            }

            public IAddInInfo AddInInfo
            {
                // A new object on each read; the version comes from the assembly that holds
                // ThisAddIn.
                get { return new OutlookAddInInfo(typeof(ThisAddIn).Assembly.GetName().Version, CurrentProfile.UserDistinguishedName); }
            }

            /// <summary>The appointment opened last: a ribbon loads right after its window's appointment was added.</summary>
            public IAppointmentContext CurrentAppointmentContext
            {
                // A new wrapper on each read, or null when no appointment is open.
                get { lock (openAppointments) return openAppointments.Count == 0 ? null : new AppointmentContext(openAppointments[openAppointments.Count - 1]); }
            }

            public OutlookProfile CurrentProfile { get { return addIn.CurrentProfile; } }

            public OlExchangeConnectionMode ExchangeConnectionMode { get { return addIn.ExchangeConnectionMode; } }

            public OfficeVersion OfficeVersion
            {
                // Only two values come out: 14 and above (2010, 2013, 2016) all give Office_2010,
                // and 12 gives Office_2007.
                get { return addIn.OutlookProductVersion.Major >= (int)OfficeVersion.Office_2010 ? OfficeVersion.Office_2010 : OfficeVersion.Office_2007; }
            }

            /// <summary>The active explorer's window, when the host gives it one (owner of the add-in's dialogs).</summary>
            public IWin32Window OutlookWindow { get { return addIn.Application.ActiveExplorer() as IWin32Window; } }

            public object this[string key]
            {
                // A key that is set again replaces its value. There is no getter; reads go through
                // Get.
                set { lock (items) items[key] = value; }
            }

            public T Get<T>(string key)
            {
                object value;
                // A missing key gives default(T). A stored value of another type throws
                // InvalidCastException.
                lock (items) return items.TryGetValue(key, out value) ? (T)value : default(T);
            }

            /// <summary>Kept until its window closes.</summary>
            public void AddAppointmentItem(OutlookAppointmentItem appointmentItem)
            {
                lock (openAppointments) openAppointments.Add(appointmentItem);
                // The Closed handler removes the entry. An item added twice gets two entries and
                // two handlers, each of which removes one.
                appointmentItem.Closed += (sender, e) => { lock (openAppointments) openAppointments.Remove(appointmentItem); };
            }

            public OutlookAppointmentItem FindOpenAppointment(Func<OutlookAppointmentItem, bool> predicate)
            {
                // The first match in the order opened. The predicate runs while the lock is held.
                lock (openAppointments) return openAppointments.FirstOrDefault(predicate);
            }

            public ServerDefinedConfiguration GetServerDefinedConfiguration()
            {
                IConnectivity connectivity;
                // Before an IConnectivity is registered, callers get a default configuration
                // instead of a failure.
                return IoC.TryResolve(out connectivity) ? connectivity.ServerDefinedConfiguration : new ServerDefinedConfiguration();
            }

            public string GetEnvironmentDebugInfo()
            {
                var profile = CurrentProfile;
                // Each line reads a live value when this is called; AddInInfo builds a new object
                // here.
                return new StringBuilder()
                    .AppendLine("Add-in version: " + AddInInfo.AssemblyVersion)
                    .AppendLine("Outlook version: " + addIn.OutlookProductVersion + " (" + OfficeVersion + ")")
                    .AppendLine("Exchange connection mode: " + ExchangeConnectionMode)
                    .AppendLine("User: " + profile.DisplayName + " <" + profile.UserEmailAddress + ">, " + profile.UserDistinguishedName)
                    .AppendLine("Operating system: " + Environment.OSVersion + (Environment.Is64BitProcess ? ", 64-bit process" : ", 32-bit process"))
                    .AppendLine("CLR: " + Environment.Version + ", culture: " + addIn.CurrentCulture.Name)
                    .ToString();
            }
        }
    }
}
