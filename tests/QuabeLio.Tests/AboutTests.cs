using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Tallerel.Net.Server;
using Xunit;

namespace QuabeLio.Tests
{
    /// <summary>Drives a copy of the Outlook stand-in per test, its config naming a server stand-in on a free port.</summary>
    public class AboutTests : IDisposable
    {
        private readonly string home = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly StringBuilder output = new StringBuilder();
        private Process server, outlook;

        /// <summary>
        /// Tallerel folder under XDG_CONFIG_HOME, where the add-in keeps its log file and
        /// AppData.zip.
        /// </summary>
        private string Folder { get { return Path.Combine(home, "config", "Tallerel"); } }
        private string Output { get { lock (output) return output.ToString(); } }
        /// <summary>
        /// Empty until the add-in first writes its log.
        /// </summary>
        private string Log { get { var f = Path.Combine(Folder, "Tallerel.log.dat"); return File.Exists(f) ? File.ReadAllText(f) : ""; } }

        /// <summary>
        /// The "-- -id" form signals the whole process group that setsid created, so xvfb-run, the
        /// X server and mono all get TERM.
        /// </summary>
        public void Dispose()
        {
            // A notice left open keeps the stand-in from closing after the add-in's shutdown.
            if (outlook != null && !outlook.HasExited) Process.Start("kill", "-TERM -- -" + outlook.Id).WaitForExit();
            if (server != null && !server.HasExited) server.Kill();
            if (Directory.Exists(home)) Directory.Delete(home, true);
        }

        /// <summary>Starts the server stand-in (options; null: none), then the Outlook stand-in (port 2135 in DebugMode).</summary>
        private void Start(string serverOptions, bool debugMode = false)
        {
            var port = debugMode ? 2135 : StandIns.FreePort();
            var app = StandIns.CopyOutlook(Path.Combine(home, "app"), port, debugMode);
            if (serverOptions != null)
                server = StandIns.StartServer(port, serverOptions);
            // setsid makes the launched process a new session and process group leader, so its id
            // is also the group id Dispose signals.
            var info = new ProcessStartInfo("setsid", "xvfb-run -a mono \"" + Path.Combine(app, "Outlook.exe") + "\"")
                { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true };
            info.EnvironmentVariables["HOME"] = home;
            info.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(home, "config");
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(home, "registry");
            info.EnvironmentVariables["MONO_IOMAP"] = "all"; // the add-in's Windows paths, as the README starts Outlook
            outlook = Process.Start(info);
            // The handler runs on another thread, hence the lock; the end of the stream arrives as
            // null data and adds an empty line.
            outlook.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            outlook.BeginOutputReadLine();
        }

        private void Wait(Func<bool> condition)
        {
            // Retries up to 300 times at 100 ms, about 30 seconds; the final assert checks once
            // more and shows both stdout and the log on failure.
            for (var i = 0; i < 300 && !condition(); i++) Thread.Sleep(100);
            Assert.True(condition(), Output + Log);
        }

        private void Do(string command, string expected)
        {
            // The mark is taken before the command is written, so only output after it counts and
            // text from earlier commands can't satisfy the wait.
            var mark = Output.Length;
            outlook.StandardInput.WriteLine(command);
            Wait(() => Output.Substring(mark).Contains(expected));
        }

        private void Quit() { Do("quit", "add-in shut down"); }

        [Fact]
        public void AboutShowsTheVersionAndConnectionAndAPlainCloseDoesNothingMore()
        {
            // The server reports latest version 1.0, so the startup check logs no update; Single
            // then proves About and Close trigger no second check.
            Start("--latest-version 1.0");
            Wait(() => Log.Contains("No update available"));

            Do("click TallerelBookingMenu.About", "Version: " + typeof(ThisAddIn).Assembly.GetName().Version + " / Connected");
            Do("dismiss Close", "pressed Close");
            Quit();

            Assert.DoesNotContain("mail sent", Output);
            Assert.Single(Regex.Matches(Log, "No update available"));
        }

        /// <summary>
        /// With no server, the connection fails; "sent" prints the mail's attachments, and the zip
        /// must be gone afterwards.
        /// </summary>
        [Fact]
        public void SendingLogFilesMailsTheReportWithTheZippedLogToSupport()
        {
            Start(null);
            Wait(() => Log.Contains("ConnectFailed"));

            Do("click TallerelBookingMenu.About", "/ Not connected");
            Do("dismiss Send log files to support", "mail sent to support@vendor.example: Log files and version info.");
            Do("sent", "| AppData.zip (");
            Quit();

            Assert.False(File.Exists(Path.Combine(Folder, "AppData.zip")));
        }

        [Fact]
        public void WithoutTheLogFolderNoMailIsSent()
        {
            Start(null);
            Wait(() => Log.Contains("ConnectFailed"));
            // Removing the log folder after startup makes sending the logs fail with
            // DirectoryNotFoundException.
            Directory.Delete(Folder, true);

            Do("click TallerelBookingMenu.About", "/ Not connected");
            Do("dismiss Send log files to support", "DirectoryNotFoundException");
            Quit();

            Assert.DoesNotContain("mail sent", Output);
        }

        [Fact]
        public void TheFirstConnectionChecksForAnUpdateAndDownloadsIt()
        {
            Start("");

            Wait(() => Log.Contains("Addin upgrade available"));
            Assert.Equal(File.ReadAllText(StandIns.Bin("QuabeLioUpdate-2.4.0.0.txt")), File.ReadAllText(Path.Combine(Folder, "QuabeLioUpdate-2.4.0.0.txt")));
            Do("dialogs", "A new version of the Tallerel Booking add-in is available.");
            Quit();
        }

        [Fact]
        public void AnUpdateCheckWithTheServerDownIsReportedAsNoNewVersion()
        {
            Start("--latest-version 1.0");
            Wait(() => Log.Contains("No update available"));
            // The server is stopped after the first check, so Download update re-checks, logs the
            // failure and then a second no-update line.
            server.Kill();
            server.WaitForExit();

            Do("click TallerelBookingMenu.About", "/ Connected");
            Do("dismiss Download update", "pressed Download update");

            Wait(() => Regex.Matches(Log, "No update available").Count == 2);
            Assert.Contains("Checking for an add-in update failed", Log);
            Quit();
        }

        [Fact]
        public void DebugModeWarnsAndConnectsToTheAddInsFakeServer()
        {
            // DebugMode shows a warning that must be dismissed before the add-in connects to its
            // own fake server.
            Start(null, debugMode: true);

            Wait(() => Output.Contains("Warning: Running in DebugMode"));
            Do("dismiss", "pressed OK");
            Wait(() => Log.Contains("Connected to the booking server"));
            Do("menu", "[TallerelBookingMenu.Login] visible, enabled");
            Quit();

            Assert.DoesNotContain("CouldNotSetupFakeHttpServer", Log);
        }

        [Fact]
        public void TheFakeServerAnswersAnUnmatchedRequestWith404AndKeepsServing()
        {
            var port = StandIns.FreePort();
            // ContinueOnFailedExpectation lets the server answer an unmatched request with 404 and
            // keep serving instead of stopping.
            using (var fake = new FakeHttpServer("localhost", port) { ContinueOnFailedExpectation = true })
            {
                fake.Stub(new ApiExpectation { Method = "POST", Url = "/Booking.NET/OutlookService.mvc/GetUserIdByDistinguishedName", Request = "distinguishedName=cn=jdoe", Response = "1" });
                var web = new WebClient { BaseAddress = "http://localhost:" + port + "/Booking.NET/OutlookService.mvc/" };

                var error = Assert.Throws<WebException>(() => web.UploadString("GetUserIdByDistinguishedName", "distinguishedName=cn=other"));
                Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)error.Response).StatusCode);
                // The URL-encoded body still matches the stub's "cn=jdoe", as the returned "1"
                // shows.
                Assert.Equal("1", web.UploadString("GetUserIdByDistinguishedName", "distinguishedName=cn%3Djdoe"));
            }
        }
    }
}
