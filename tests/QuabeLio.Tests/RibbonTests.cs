using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using QuabeLio.Services;
using Xunit;

namespace QuabeLio.Tests
{
    /// <summary>The appointment ribbon in a copy of the Outlook stand-in whose SiteUrl is this test's booking server.</summary>
    public class RibbonTests : IDisposable
    {
        private readonly string home = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        /// <summary>
        /// All appointments are created tomorrow from 10:00 to 11:00.
        /// </summary>
        private readonly string day = DateTime.Today.AddDays(1).ToString("yyyy-MM-dd");
        private Process server;
        private string site;
        /// <summary>
        /// Under XDG_CONFIG_HOME, which Outlook sets to home/config.
        /// </summary>
        private string Log => home + "/config/Tallerel/Tallerel.log.dat";
        private int port;

        public void Dispose()
        {
            // ServerDownWhileTheMenuLoads kills the server itself, so Kill runs only if it is
            // still running; every test must have called Server first.
            if (!server.HasExited) server.Kill();
            Directory.Delete(home, true);
        }

        private void Server(string options = "")
        {
            port = StandIns.FreePort();
            site = "http://localhost:" + port + "/";
            server = StandIns.StartServer(port, "--auth-mode 2 " + options);
        }

        /// <summary>
        /// Gives e.g. "new Team|&lt;day&gt; 10:00|&lt;day&gt; 11:00|"; the command may also be
        /// "import" or "receive".
        /// </summary>
        private string New(string subject, string command = "new") { return command + " " + subject + "|" + day + " 10:00|" + day + " 11:00|"; }

        private string Outlook(params object[] steps)
        {
            var bin = StandIns.CopyOutlook(home + "/bin", port);
            var info = new ProcessStartInfo("xvfb-run", "-a mono " + bin + "/Outlook.exe") { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true };
            info.EnvironmentVariables["HOME"] = home;
            info.EnvironmentVariables["XDG_CONFIG_HOME"] = home + "/config";
            var output = new StringBuilder();
            // Output arrives on another thread, so reads and appends share a lock; carriage
            // returns are stripped so assertions can match "\n".
            Func<string> text = () => { lock (output) return output.ToString().Replace("\r", ""); };
            using (var process = Process.Start(info))
            {
                process.OutputDataReceived += (o, e) => { lock (output) output.AppendLine(e.Data); };
                process.BeginOutputReadLine();
                WaitFor(() => File.Exists(Log) && File.ReadAllText(Log).Contains("Authenticated"));
                // the start-up update check shows a notice: dismissed until the check is logged as handled
                WaitFor(() => { process.StandardInput.WriteLine("dismiss"); return File.ReadAllText(Log).Contains("Uncategorized_46"); });
                foreach (var step in steps)
                {
                    // An Action is sent as "mark"; the wait below lets it run only after Outlook
                    // has handled every earlier command.
                    process.StandardInput.WriteLine(step as string ?? "mark");
                    if (step is Action) WaitFor(() => text().Contains("> mark\ncommands"));
                    (step as Action)?.Invoke();
                }
                process.StandardInput.WriteLine("quit");
                process.StandardInput.Close();
                Assert.True(process.WaitForExit(60000), text());
                // The untimed overload also waits for the redirected output to be read to its end,
                // so text() is complete.
                process.WaitForExit();
            }
            return text();
        }

        /// <summary>
        /// Checks up to 300 times at 100 ms, about 30 s, then asserts once more, failing the test
        /// on timeout.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            for (var i = 0; i < 300 && !condition(); i++) Thread.Sleep(100);
            Assert.True(condition());
        }

        /// <summary>
        /// Text from the last echo of the command onward; a command that was never echoed makes
        /// Substring throw.
        /// </summary>
        private static string After(string output, string command) { return output.Substring(output.LastIndexOf("> " + command)); }

        private JToken Meetings() { return JObject.Parse(new WebClient().DownloadString(site + "Booking.NET/Debug/State"))["Meetings"]; }

        [Fact]
        public void OpeningShowsAddOrEditBookings()
        {
            Server();
            var output = Outlook(New("Team"), "open 1", "ribbon", "choose Book Room|Saturn", "close", "open 1", "ribbon");

            var ribbons = output.Split(new[] { "> ribbon" }, StringSplitOptions.None);
            // Three parts mean the group appears exactly twice in the first ribbon, once for each
            // set of buttons.
            Assert.Equal(3, ribbons[1].Split(new[] { "group Rooms and resources\n" }, StringSplitOptions.None).Length);
            Assert.Contains("Add bookings [addBookingsButton] visible, enabled\n    button Edit bookings [editBookingsButton] hidden", ribbons[1]);
            Assert.Contains("Add bookings [addBookingsButton2] visible, enabled", ribbons[1]);
            // After the Saturn booking and reopening, the second group swaps Add for Edit.
            Assert.Contains("Add bookings [addBookingsButton2] hidden, enabled\n    button Edit bookings [editBookingsButton2] visible, enabled", ribbons[2]);
        }

        [Fact]
        public void BookRoomListsRoomsByLocationAndBooksAFreeOne()
        {
            Server();
            // "Other" holds Pluto at the same hour, so for "Team" Pluto shows disabled and
            // choosing it books nothing before Saturn is chosen.
            var output = Outlook(New("Other"), "open 1", "choose Book Room|Pluto", "close", New("Team"), "open 2",
                                 "menuopen Book Room", "choose Book Room|Pluto", "choose Book Room|Saturn", "ribbon", "calendar");

            var menu = After(output, "menuopen Book Room");
            Assert.Contains("menu Aarhus [] visible, enabled\n    button Mars [resource3] visible, enabled", menu);
            Assert.Contains("button Pluto [resource2] visible, disabled", menu);
            Assert.Contains("Pluto is visible, disabled: not chosen", output);
            Assert.Contains("#2 Team | " + day + " 10:00 - 11:00 | Saturn, Kobenhavn | Saturn\n", output);
            Assert.Contains("button Edit bookings [editBookingsButton] visible, enabled", After(output, "ribbon"));
            // Team ends with exactly one booking, whose ResourceId is 1.
            Assert.Equal(new[] { 1 }, Meetings().Single(m => (string)m["Subject"] == "Team")["Bookings"].Select(b => (int)b["ResourceId"]));
        }

        [Fact]
        public void BookOtherBooksAnOtherResourceByCategory()
        {
            Server();
            var output = Outlook(New("Team"), "open 1", "invite Bo Lind", "send", "open 1", "choose Book Other|Kaffe", "calendar");

            Assert.Contains("menu Forplejning [] visible, enabled", output);
            Assert.Contains("#1 Team | " + day + " 10:00 - 11:00 | Kaffe, Kobenhavn | Bo Lind\n", output);
            // The Kaffe booking is the meeting's first booking, with ResourceId 12.
            Assert.Equal(12, (int)Meetings().Single()["Bookings"][0]["ResourceId"]);
            // the booking carries free/busy in 30-minute blocks from today: Bo Lind is busy 09:00-10:00
            Assert.Contains("IncludeFreeBusy = True, Participants = [{ DisplayName = Anna Berg, FreeBusy =  }, { DisplayName = Bo Lind, FreeBusy = " + new string('0', 18) + "22",
                            File.ReadAllText(Log));
        }

        [Fact]
        public void MessageButtonBringsTheAppointmentIntoLine()
        {
            Server();
            // After the booking is saved, the location is changed to Hall from the calendar view;
            // reopening shows the message button, and pressing it and saving restores the booked
            // location.
            var output = Outlook(New("Team"), "open 1", "choose Book Room|Saturn", "save", "close", "change 1 location=Hall", "open 1", "ribbon", "press Important message", "save", "ribbon", "calendar");

            var ribbons = output.Split(new[] { "> ribbon" }, StringSplitOptions.None);
            Assert.Contains("button Important message [messageButton] visible, enabled", ribbons[1]);
            Assert.Contains("button Important message [messageButton] hidden", ribbons[2]);
            Assert.Contains("#1 Team | " + day + " 10:00 - 11:00 | Saturn, Kobenhavn | Saturn\n", output);
            // a save in the window reaches the server though the calendar view's change to Hall did not pass the window
            var events = JObject.Parse(new WebClient().DownloadString(site + "Booking.NET/Debug/State"))["Events"];
            Assert.Equal("Saturn, Kobenhavn", (string)events.Last["Request"]["Appointment"]["Location"]);
        }

        [Fact]
        public void AddBookingsOpensTheBrowserAndFinalizedCompletesIt()
        {
            Server();
            var output = Outlook(New("Team"), "open 1", "choose Book Room|Mars", "close", New("Other"), "open 2", "press Add bookings");

            Assert.Contains("dialog \"Tallerel Booking\":   buttons: \n", output);
            // Meeting 1 is "Team"; its finalization page carries completion data that is parsed
            // the same way the add-in does.
            var page = new WebClient().DownloadString(site + "Booking.NET/Finalization.mvc/Finalized?meetingId=1");
            var meeting = AppointmentScenarioStrategy.ParseCompletionData(AppointmentScenarioStrategy.FindCompletionData(page));
            Assert.Equal("Mars, Aarhus", meeting.Location);
            Assert.Equal("Mars", meeting.BookingInfo.Single().Resource.Name);
        }

        [Fact]
        public void VCalendarItemsHideTheGroup()
        {
            Server();
            var output = Outlook(New("Team", "import"), "open 1", "ribbon");

            // Three parts: the imported item's ribbon shows the hidden group twice.
            Assert.Equal(3, After(output, "ribbon").Split(new[] { "group Rooms and resources (hidden)" }, StringSplitOptions.None).Length);
        }

        [Fact]
        public void AnInvitationCountsAsInSync()
        {
            Server();
            var output = Outlook(New("Team", "receive"), "open 1", "choose Book Room|Saturn", "close", "change 1 location=Hall", "open 1", "ribbon");

            // Moving a received item away from its booked location does not show the message
            // button.
            Assert.Contains("button Important message [messageButton] hidden", After(output, "ribbon"));
        }

        [Fact]
        public void DroppedExchangeResourcesAreRemovedHighestIndexFirst()
        {
            Server();
            var output = Outlook(New("Team"), "open 1", "choose Book Other|Kaffe", "invite Pluto", "invite Bo Lind", "invite Saturn", "send",
                                 "open 1", "press Important message", "calendar");

            // Pluto and Saturn are dropped from the invitees and Bo Lind stays.
            Assert.Contains("#1 Team | " + day + " 10:00 - 11:00 | Kaffe, Kobenhavn | Bo Lind\n", output);
        }

        [Fact]
        public void QuickBookingOffHidesTheMenus()
        {
            Server("--set QuickBookingEnabled=false");
            var output = Outlook(New("Team"), "open 1", "ribbon");

            Assert.Contains("menu Book Room [quickBookingMenu] hidden", output);
            Assert.Contains("menu Book Other [quickBookingOtherMenu2] hidden", output);
        }

        [Fact]
        public void ServerDownWhileTheMenuLoads()
        {
            Server();
            // The server is killed after "open 1" is handled, so the menu opens with no server.
            var output = Outlook(New("Team"), "open 1", (Action)(() => server.Kill()), "menuopen Book Room");

            Assert.Contains("button Could not connect to the Tallerel Booking server. [quickBookingMenuError] visible, disabled", output);
        }
    }
}
