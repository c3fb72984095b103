/*
 * Runs the built LanmeNex executable as a separate process, once under mono-service and once under
 * installutil. Each instance gets a random temp folder; Start points Mono's registry and a local
 * event log into it through environment variables. EventLog then joins every .log file written
 * there, and the tests assert on that text.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace LanmeNex.Tests
{
    /// <summary>
    /// Runs LanmeNex.exe as the README does, each run on folders of its own.
    /// </summary>
    public class ServiceTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own registry and event
        /// log folders.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        /// <summary>
        /// The test assembly references LanmeNex, so this is the path of the executable under test.
        /// </summary>
        private readonly string exe = typeof(RegistryMonitor).Assembly.Location;

        private Process Start(string file, string arguments)
        {
            // Working directory is the executable's folder, which lets callers pass just its file
            // name.
            var info = new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = Path.GetDirectoryName(exe) };
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(dir, "registry");
            info.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + Path.Combine(dir, "eventlog");
            return Process.Start(info);
        }

        private string EventLog()
        {
            var folder = Path.Combine(dir, "eventlog");
            // Gives an empty string until the folder exists, so polling before the first write
            // doesn't throw.
            return Directory.Exists(folder) ? string.Join("\n", Directory.GetFiles(folder, "*.log", SearchOption.AllDirectories).Select(File.ReadAllText)) : "";
        }

        [Fact]
        public void ServiceFixesAHandSeededRegistryWithin30Seconds()
        {
            // Seeds the registry by writing Mono's on-disk layout directly, a lowercased folder
            // per key with its values in values.xml, instead of going through the registry API.
            var addIn = Path.Combine(dir, @"registry/Users/s-1-5-21-1/software/microsoft/office/outlook/addins/welredor");
            Directory.CreateDirectory(addIn);
            File.WriteAllText(Path.Combine(addIn, "values.xml"), "<values><value name=\"LoadBehavior\" type=\"int\">2</value></values>");
            var lockFile = Path.Combine(dir, "lock");
            // The -l lock file receives the service's process id, which the finally block reads to
            // kill the service once the launcher has returned.
            Start("mono-service", "-l:" + lockFile + " -m:LanmeNex " + Path.GetFileName(exe)).WaitForExit();
            try
            {
                // Polls once a second for up to 60 tries, stopping as soon as the fix message
                // appears.
                for (var i = 0; i < 60 && !EventLog().Contains("LoadBehavior to 3 for WelreDor"); i++)
                    Thread.Sleep(1000);
                Assert.Contains("Source: Tallerel HealthMonitor", EventLog());
                Assert.Contains(@"HKEY_USERS\s-1-5-21-1\software\microsoft\office\outlook\addins\welredor.LoadBehavior to 3 for WelreDor", EventLog());
            }
            finally
            {
                Process.GetProcessById(int.Parse(File.ReadAllText(lockFile).Trim())).Kill();
            }
        }

        [Fact]
        public void InstallerLogsTheMissingServiceManagerInsteadOfFailing()
        {
            // installutil is given only the file name and is found through the working directory
            // set in Start.
            var installUtil = Start("mono", "/usr/lib/mono/4.5/installutil.exe " + Path.GetFileName(exe));
            var output = installUtil.StandardOutput.ReadToEnd();
            installUtil.WaitForExit();
            Assert.Equal(0, installUtil.ExitCode);
            Assert.Contains("OnAfterInstall", output);
            // Entry type 1 is EventLogEntryType.Error; with exit code 0, this shows the failure to
            // start the service is logged with its stack trace rather than failing the install.
            Assert.Contains("EntryType: 1", EventLog());
            Assert.Contains("at LanmeNex.ProjectInstaller.StartService", EventLog());
        }
    }
}
