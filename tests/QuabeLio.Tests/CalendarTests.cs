using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using Newtonsoft.Json.Linq;
using OutlookStandIn;
using QuabeLio.Booking;
using QuabeLio.Calendar;
using QuabeLio.Descriptors;
using QuabeLio.Net;
using Tallerel;
using Xunit;

namespace QuabeLio.Tests
{
    /// <summary>A server per test; Outlook as a process, or its mailbox here.</summary>
    public class CalendarTests : IDisposable
    {
        /// <summary>
        /// The profile's distinguished name: every recorded server event must name it as CausedBy,
        /// the sync is looked up by it as Owner, and the in-process context reports it.
        /// </summary>
        private const string Dn = Session.DnPrefix + "aberg";
        /// <summary>
        /// Random folder used as HOME for the Outlook process and as the parent of its copied
        /// binaries; Dispose deletes it.
        /// </summary>
        private readonly string home = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        /// <summary>
        /// The hash modulo 10000 lies in -9999..9999 and Abs maps it to 0..9999, so the port falls
        /// in 20000..29999; taking the modulo first also keeps Abs away from int.MinValue.
        /// </summary>
        private readonly int port = 20000 + Math.Abs(Guid.NewGuid().GetHashCode() % 10000); // below the ephemeral ports
        private Process server;
        private OutlookApp app;

        public void Dispose()
        {
            server?.Kill();
            if (Directory.Exists(home)) Directory.Delete(home, true);
        }

        private void Serve(string options = "--auth-mode 2")
        {
            server = StandIns.StartServer(port, "--latest-version 2.3.0.0 " + options);
        }

        private string Log => home + "/.config/Tallerel/Tallerel.log.dat";
        /// <summary>
        /// Each read issues a fresh HTTP request, so a test that reads State or Events several
        /// times fetches the server's state again each time.
        /// </summary>
        private JObject State => JObject.Parse(new WebClient().DownloadString("http://localhost:" + port + "/Booking.NET/Debug/State"));
        private JToken Events => State["Events"];

        /// <summary>
        /// A missing originator counts as empty and is dropped; each kept event becomes its type
        /// plus its subject, e.g. "Modified Plan B".
        /// </summary>
        private string[] MonitorEvents() => Events.Where(e => ((string)e["Request"]["Originator"] ?? "").StartsWith("CalendarMonitor"))
            .Select(e => e["EventType"] + " " + e["Request"]["Appointment"]["Subject"]).ToArray();

        /// <summary>
        /// New("Plan", 3) gives "new Plan|" then the date three days ahead with 09:00, a "|", and
        /// the same date with 10:00; the quoted parts of the format are literal.
        /// </summary>
        private static string New(string subject, int days) => "new " + subject + DateTime.Today.AddDays(days).ToString("|yyyy-MM-dd '09:00|'yyyy-MM-dd '10:00'");

        /// <summary>Outlook on the server (with no options started after a failed connect) typing the commands.</summary>
        private void Outlook(string options, params string[] commands)
        {
            // With null options no server runs yet, so Outlook's first connect fails.
            if (options != null) Serve(options);
            var dir = StandIns.CopyOutlook(home + "/bin", port);
            var info = new ProcessStartInfo("xvfb-run", "-a mono " + dir + "/Outlook.exe") { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true };
            info.EnvironmentVariables["HOME"] = home;
            using (var outlook = Process.Start(info))
            {
                var output = "";
                outlook.OutputDataReceived += (s, e) => output += e.Data;
                outlook.BeginOutputReadLine();
                // Connecting opens notices: dismissed first and last.
                for (var n = 0; n < 100 && !(File.Exists(Log) && File.ReadAllText(Log).Contains(options == null ? "ConnectFailed" : "Uncategorized_46") && (options == null || output.Contains("dialog \""))); n++)
                {
                    outlook.StandardInput.WriteLine("dialogs");
                    Thread.Sleep(300);
                }
                // Only in the null-options case is the server started here, after the failed
                // connect.
                if (server == null) Serve();
                // The trailing empty element makes the joined text end with a newline, so "quit"
                // is read as a full line.
                outlook.StandardInput.Write(string.Join("\n", new[] { "dismiss", "dismiss" }.Concat(commands).Concat(new[] { "dismiss", "quit", "" })));
                outlook.StandardInput.Close();
                Assert.True(outlook.WaitForExit(60000), output);
            }
        }

        [Fact]
        public void MonitoringReachesTheServerAsAddedModifiedCopyAndDeletedEvents()
        {
            Outlook("--auth-mode 2", New("Plan", 3), "change 1 subject=Plan B", "copy 1", "paste", "delete 2");

            Assert.Equal(new[] { "Added Plan", "Modified Plan B", "Copy Plan B", "Deleted Plan B" }, MonitorEvents());
            Assert.All(Events, e => Assert.Equal(Dn, (string)e["CausedBy"]));
            var ids = Events.Select(e => (string)e["GlobalAppointmentId"]).ToArray();
            // Indexes the whole event list: the copy's Original must be the first, added
            // appointment, and "delete 2" must remove the pasted copy, so its id equals the
            // copy's.
            Assert.Equal(new[] { ids[0], ids[2] }, new[] { (string)Events[2]["Request"]["Original"]["GlobalAppointmentId"], ids[3] });
        }

        [Fact]
        public void SynchronizeSendsOneRequestOrderedByStartWithTheIdsOfUndescribableAppointments()
        {
            // The appointments are created out of start order (days 5, 2, 3), and only "Broken"
            // gets a time zone that does not exist.
            Outlook("--auth-mode 2", New("Late", 5), New("Early", 2), New("Broken", 3), "change 3 timezone=Nowhere Standard Time", "click Synchronize calendar...", "dismiss OK");

            var sync = State["Syncs"].Single(s => (string)s["Owner"] == Dn);
            // Early (day 2) precedes Late (day 5); Broken is left out of the sent appointments.
            Assert.Equal(new[] { "Early", "Late" }, sync["Request"]["Appointments"].Select(a => (string)a["Subject"]));
            // Broken was the third add, so its id is the one on Events[2].
            Assert.Equal((string)Events[2]["GlobalAppointmentId"], (string)sync["Request"]["IgnoreIds"].Single()["GlobalAppointmentId"]);
        }

        [Fact]
        public void AnOpenAppointmentTakesItsChangesFromTheMonitorUntilItsInspectorCloses()
        {
            // The change made while the inspector is open yields no monitor event; the change
            // after close does.
            Outlook("--auth-mode 2", New("Plan", 3), "open 1", "change 1 subject=While open", "close", "change 1 subject=After");

            Assert.Equal(new[] { "Added Plan", "Modified After" }, MonitorEvents());
        }

        /// <summary>
        /// Null gives Outlook no server at connect time, the second runs the server in auth mode 1,
        /// the third starts it suspended.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("--auth-mode 1")]
        [InlineData("--suspended x --auth-mode 2")]
        public void EventsAreDroppedWhileNotConnectedUnauthenticatedOrSuspended(string options)
        {
            Outlook(options, New("Plan", 3));

            Assert.Empty(Events);
            // The add was noticed by the add-in even though nothing reached the server.
            Assert.Contains("CalendarItemAddTriggered", File.ReadAllText(Log));
        }

        // The module counts others' events as own unless SyncOnlyCalendarEventsGeneratedByProfileUser.
        [Fact]
        public void TheQueueSendsInOrderOnlyTheEventsGeneratedByTheProfileUser()
        {
            Serve();
            // The settings provider type is not public, so it is created by reflection with
            // nonPublic set, and its SiteUrl is set the same way.
            var settings = (IApplicationSettings)Activator.CreateInstance(typeof(ThisAddIn).Assembly.GetType("QuabeLio.ApplicationSettingsProvider"), true);
            settings.GetType().GetProperty("SiteUrl").SetValue(settings, "http://localhost:" + port + "/");
            var queue = new TallerelCalendarEventQueue(new TallerelHttpSession(settings));
            foreach (var type in new[] { EventType.Added, EventType.Modified, EventType.Deleted })
                queue.Enqueue(new CalendarEvent { EventType = type, AppointmentDescriptor = new AppointmentDescriptor(), GeneratedByCurrentUser = type != EventType.Added });
            // The assertion reads the server right after this, so it relies on Dispose having
            // delivered the queue.
            queue.Dispose();

            Assert.Equal(new[] { "Modified", "Deleted" }, Events.Select(e => (string)e["EventType"]));
        }

        /// <summary>
        /// Starts the monitor on a mailbox read from mailbox.txt; the returned list fills as events
        /// fire, and app stays in the field for Add.
        /// </summary>
        private List<string> Monitor()
        {
            app = new OutlookApp(new Session(StandIns.Bin("mailbox.txt")));
            var type = typeof(CalendarEvent).Assembly.GetType("QuabeLio.Calendar.CalendarMonitor");
            var monitor = Activator.CreateInstance(type, new CalendarContext(), app.OpenExplorer(), true, true);
            var events = new List<string>();
            void On<T>(string name, Func<T, string> text) => type.GetEvent(name).AddEventHandler(monitor, new EventHandler<EventArgs<T>>((s, e) => events.Add(text(e.Value))));
            On<AppointmentEvent>("AppointmentAdded", e => "Added " + e.Appointment.Subject);
            On<AppointmentEvent>("AppointmentModified", e => "Modified " + e.Appointment.Subject);
            On<AppointmentCopy>("AppointmentCopyAdded", e => "Copy of " + e.Original.Subject);
            type.GetMethod("Monitor").Invoke(monitor, null);
            return events;
        }

        /// <summary>
        /// One-hour appointment three days ahead, in the mailbox's default calendar unless another
        /// is given.
        /// </summary>
        private Appointment Add(string subject, OlMeetingStatus status = OlMeetingStatus.olNonMeeting, Folder calendar = null)
        {
            var a = new Appointment(app.Mailbox) { Subject = subject, Start = DateTime.Today.AddDays(3), End = DateTime.Today.AddDays(3).AddHours(1), MeetingStatus = status };
            (calendar ?? app.Mailbox.Calendar).List.Add(a);
            return a;
        }

        [Fact]
        public void InvitationsAndNonExchangeCalendarsAreIgnoredPastedCopiesArePairedAndAPastedOccurrenceIsAChange()
        {
            var events = Monitor();
            Add("Invitation", OlMeetingStatus.olMeetingReceived);
            app.Active.SwitchTo(app.Mailbox.PstCalendar);
            Add("Personal", calendar: app.Mailbox.PstCalendar);
            var first = Add("First");
            var second = Add("Second");
            // The paste adds no entry itself; afterwards a copy of First is reported as a copy,
            // and re-adding Second as a modification.
            app.Active.Paste(new ItemSelection(new object[] { first, second }), app.Mailbox.Calendar);
            app.Mailbox.Calendar.List.Add(first.Copy());
            app.Mailbox.Calendar.List.Add(second); // as pasting an occurrence adds it

            Assert.Equal(new[] { "Added First", "Added Second", "Copy of First", "Modified Second" }, events);
        }

        /// <summary>
        /// Minimal context: only CurrentProfile, built from Dn, carries data; the rest return empty
        /// or default values.
        /// </summary>
        private class CalendarContext : IOutlookContext
        {
            public void AddAppointmentItem(OutlookAppointmentItem i) { }
            public IAddInInfo AddInInfo => null;
            public IAppointmentContext CurrentAppointmentContext => null;
            public OutlookProfile CurrentProfile => new OutlookProfile("", Dn, Session.AbPreamble + Hex.Of(Dn) + "00", "", true, true);
            public OlExchangeConnectionMode ExchangeConnectionMode => OlExchangeConnectionMode.olOnline;
            public OutlookAppointmentItem FindOpenAppointment(Func<OutlookAppointmentItem, bool> p) => null;
            public T Get<T>(string key) => default(T);
            public string GetEnvironmentDebugInfo() => "";
            public ServerDefinedConfiguration GetServerDefinedConfiguration() => new ServerDefinedConfiguration();
            public OfficeVersion OfficeVersion => OfficeVersion.Office_2010;
            public IWin32Window OutlookWindow => null;
            public object this[string key] { set { } }
        }
    }
}
