/*
 * Runs the host executable under xvfb-run with its own home directory, sends it commands on
 * standard input that always end with quit, and then checks what it printed and the add-in's log.
 * Order checks compare the indexes of the first log lines that contain given markers. xUnit
 * creates a new class instance for each test, so each test gets a separate home, registry and log.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace QuabeLio.Tests
{
    /// <summary>
    /// Starts the Outlook stand-in (the add-in's host) as a user would, typing commands, each run with a home,
    /// registry and %APPDATA% of its own; checks what it prints and the add-in's log.
    /// </summary>
    public class StartTests
    {
        private readonly string home = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        /// <summary>
        /// Relative to home; the values.xml under it holds this key's values.
        /// </summary>
        private const string AddInKey = ".mono/registry/CurrentUser/software/microsoft/office/outlook/addins/welredor";

        public StartTests()
        {
            Directory.CreateDirectory(home);
        }

        private string Outlook(string arguments, params string[] commands)
        {
            // The -a option makes xvfb-run pick a free display number, so runs do not clash over
            // one display.
            var info = new ProcessStartInfo("xvfb-run", "-a mono " + StandIns.Bin("Outlook.exe") + " " + arguments)
                { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true };
            // These three variables point the profile, config and registry into this test's home,
            // so no run sees another run's state.
            info.EnvironmentVariables["HOME"] = home;
            info.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(home, "config");
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(home, "registry");
            using (var process = Process.Start(info))
            {
                // For example, ("menu") becomes "menu\nquit\n"; the trailing empty element ends
                // the last command with a newline.
                process.StandardInput.Write(string.Join("\n", commands.Concat(new[] { "quit", "" })));
                process.StandardInput.Close();
                // Reading all output before waiting keeps a full output pipe from blocking the
                // child process.
                var output = process.StandardOutput.ReadToEnd();
                // Waits at most 60 seconds; on timeout the failure message is the captured output.
                Assert.True(process.WaitForExit(60000), output);
                return output;
            }
        }

        private string[] Log()
        {
            // This path sits under the XDG_CONFIG_HOME set in Outlook.
            return File.ReadAllLines(Path.Combine(home, "config/Tallerel/Tallerel.log.dat"));
        }

        /// <summary>
        /// Rereads the log on each call and returns -1 when no line matches.
        /// </summary>
        private int Line(string text) { return Array.FindIndex(Log(), l => l.Contains(text)); }

        [Fact]
        public void StartInitialisesTheModulesInOrderAndBuildsTheMenu()
        {
            var output = Outlook("", "menu");

            var modules = Log().Where(l => l.Contains("ModuleInitialized")).ToArray();
            // Expects eight ModuleInitialized lines.
            Assert.Equal(8, modules.Length);
            Assert.Contains("Module = ConnectivityModule", modules.First());
            Assert.Contains("Module = NewInspectorModule, Thread = 1", modules.Last());
            Assert.DoesNotContain("ModuleInitializationFailed", string.Join("\n", Log()));
            Assert.True(Line("StartAddIn") > Line("InitializationStarted"));
            Assert.Contains("menu Tallerel Booking [TallerelBookingMenu]", output);
            foreach (var item in new[] { "Connect", "Login", "CreateAccount", "Settings", "Web", "Synchronize", "ImportantMessage" })
                Assert.Contains("[TallerelBookingMenu." + item + "]", output);
            Assert.Contains("About Tallerel Booking... [TallerelBookingMenu.About] visible, enabled", output);
            Assert.Contains("Important message [TallerelBookingMenu.ImportantMessage] hidden", output);
        }

        [Fact]
        public void HeadlessStartInitialisesOnceWhenTheFirstExplorerOpens()
        {
            Outlook("--headless", "open-explorer", "open-explorer");

            Assert.True(Line("Uncategorized_480") >= 0);
            Assert.True(Line("InitializationStarted") > Line("Uncategorized_480"));
            Assert.True(Line("ApplicationStartedInHeadlessMode") > Line("InitializationStarted"));
            // The explorer is opened twice, but initialization is logged only once.
            Assert.Single(Log(), l => l.Contains("InitializationStarted"));
        }

        [Fact]
        public void ShutdownDisposesTheModules()
        {
            var output = Outlook("");

            Assert.Contains("add-in shut down", output);
            // If no ModulesDisposed line exists, Line returns -1 and this index throws.
            Assert.Contains("Count = 8", Log()[Line("ModulesDisposed")]);
            Assert.True(Line("StopAddIn") > Line("ModulesDisposed"));
        }

        [Fact]
        public void Vs2010FixPrefixesTheManifestWithTheFileScheme()
        {
            Directory.CreateDirectory(Path.Combine(home, AddInKey));
            // Seeds a Manifest value that has no URI scheme.
            File.WriteAllText(Path.Combine(home, AddInKey, "values.xml"), "<values><value name=\"Manifest\" type=\"string\">C:\\AddIn\\WelreDor.vsto|vstolocal</value></values>");

            Outlook("");

            Assert.Contains("file:///C:\\AddIn\\WelreDor.vsto|vstolocal", File.ReadAllText(Path.Combine(home, AddInKey, "values.xml")));
            Assert.True(Line("Vs2010ManifestUriSchemeWasUpdatedInRegistry") >= 0);
        }

        [Fact]
        public void Vs2010FixWithoutTheAddInKeyIsLoggedAsNotFixed()
        {
            // No add-in key is created here, yet the add-in must still start.
            Outlook("");

            Assert.True(Line("Vs2010ManifestUriSchemeWasNotUpdated") >= 0);
            Assert.True(Line("StartAddIn") >= 0);
        }
    }
}
