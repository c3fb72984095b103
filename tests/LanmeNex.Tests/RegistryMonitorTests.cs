/*
 * Tests RegistryMonitor by running one DoWork pass over SystemRegistry on Mono's file-backed
 * registry, seeding keys through Microsoft.Win32 first and reading values and logged messages
 * afterwards. The static constructor sets MONO_REGISTRY_PATH to a random temp folder before any
 * registry access. Each instance constructor then wipes every user hive and LocalMachine's
 * Software\Microsoft, and xUnit builds a new instance for each test, so every test starts empty.
 * The class is itself the ILogger handed to the monitor, so its log list holds each message, with
 * errors prefixed "error: ", for the assertions to match.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using Tallerel.Sys;
using Xunit;

namespace LanmeNex.Tests
{
    /// <summary>
    /// Runs RegistryMonitor over SystemRegistry on a Mono registry folder of its own, emptied
    /// before each test.
    /// </summary>
    public class RegistryMonitorTests : ILogger
    {
        /// <summary>
        /// Relative path to the add-in keys; tests put a user SID in front of it for HKEY_USERS or
        /// use it as is under LocalMachine.
        /// </summary>
        private const string ADDINS = @"Software\Microsoft\Office\Outlook\Addins\";
        /// <summary>
        /// The {0} slot takes an Office version such as "14.0"; the path is fixed to user
        /// S-1-5-21-3, so any resiliency data seeded through it belongs to that user.
        /// </summary>
        private const string RESILIENCY = @"S-1-5-21-3\Software\Microsoft\Office\{0}\Outlook\Resiliency\";
        private readonly List<string> log = new List<string>();

        static RegistryMonitorTests()
        {
            // Mono reads this when the registry is first used.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
        }

        public RegistryMonitorTests()
        {
            // Removes every user hive, including keys the monitor created in an earlier test.
            foreach (var user in Registry.Users.GetSubKeyNames())
                Registry.Users.DeleteSubKeyTree(user);
            // Passing false means no exception when the key is already absent, as it is before the
            // first test writes anything.
            Registry.LocalMachine.DeleteSubKeyTree(@"Software\Microsoft", false);
        }

        void ILogger.LogError(string message) { log.Add("error: " + message); }
        void ILogger.LogInfo(string message) { log.Add(message); }

        /// <summary>
        /// A new monitor is built on each call and DoWork runs synchronously, so all changes and
        /// log entries exist once Run returns.
        /// </summary>
        private void Run() { new RegistryMonitor(new SystemRegistry(), this).DoWork(); }

        /// <summary>
        /// CreateSubKey also creates any missing parent keys, so deep paths can be seeded in one
        /// call; values default to DWord.
        /// </summary>
        private static void Set(RegistryKey root, string path, string name, object value, RegistryValueKind kind = RegistryValueKind.DWord)
        {
            using (var key = root.CreateSubKey(path))
                key.SetValue(name, value, kind);
        }

        /// <summary>
        /// Gives null when either the key or the value is missing; a DWord comes back as a boxed
        /// int, so Assert.Equal(3, ...) compares ints.
        /// </summary>
        private static object Get(RegistryKey root, string path, string name)
        {
            using (var key = root.OpenSubKey(path))
                return key == null ? null : key.GetValue(name);
        }

        /// <summary>A resiliency entry: binary UTF-16 text naming the add-in's file.</summary>
        private static byte[] Item(string file) { return Encoding.Unicode.GetBytes("\u0001" + file); }

        /// <summary>
        /// Seeds S-1-5-21-1 with LoadBehavior 2 and logon name alice, S-1-5-21-2 with 0 and no
        /// logon name, LocalMachine with WelreDor at 2 and QuabeLio2013AddIn at 9, and user
        /// S-1-5-21-3 with 14.0 startup items a (WelreDor.dll) and b (Other.dll), disabled item c,
        /// and a 16.0 DoNotDisableAddinList entry of 0.
        /// </summary>
        private static void SeedWrongValues()
        {
            Set(Registry.Users, @"S-1-5-21-1\" + ADDINS + "WelreDor", "LoadBehavior", 2);
            Set(Registry.Users, @"S-1-5-21-1\Software\Microsoft\Windows\CurrentVersion\Explorer", "Logon User Name", "alice", RegistryValueKind.String);
            Set(Registry.Users, @"S-1-5-21-2\" + ADDINS + "WelreDor", "LoadBehavior", 0);
            Set(Registry.LocalMachine, ADDINS + "WelreDor", "LoadBehavior", 2);
            Set(Registry.LocalMachine, ADDINS + "QuabeLio2013AddIn", "LoadBehavior", 9);
            var r14 = string.Format(RESILIENCY, "14.0");
            Set(Registry.Users, r14 + "StartupItems", "a", Item("WelreDor.dll"), RegistryValueKind.Binary);
            Set(Registry.Users, r14 + "StartupItems", "b", Item("Other.dll"), RegistryValueKind.Binary);
            Set(Registry.Users, r14 + "DisabledItems", "c", Item("WelreDor.dll"), RegistryValueKind.Binary);
            Set(Registry.Users, string.Format(RESILIENCY, "16.0") + "DoNotDisableAddinList", "QuabeLio2013AddIn", 0);
        }

        /// <summary>
        /// S-1-5-21-1 has a logon name, so its message ends with alice; S-1-5-21-2 has none, so the
        /// SID is logged, matched without case because the key name may come back lowercased.
        /// </summary>
        [Fact]
        public void UsersAddInGetsLoadBehavior3LoggedWithLogonNameOrSid()
        {
            SeedWrongValues();
            Run();
            Assert.Equal(3, Get(Registry.Users, @"S-1-5-21-1\" + ADDINS + "WelreDor", "LoadBehavior"));
            Assert.Equal(3, Get(Registry.Users, @"S-1-5-21-2\" + ADDINS + "WelreDor", "LoadBehavior"));
            Assert.Contains(log, m => m.EndsWith("for WelreDor for user alice"));
            Assert.Contains(log, m => m.EndsWith("for WelreDor for user S-1-5-21-2", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Both registry views must read 3, for WelreDor seeded at 2 and QuabeLio2013AddIn seeded
        /// at 9.
        /// </summary>
        [Fact]
        public void LocalMachineAddInsGetLoadBehavior3InEachView()
        {
            SeedWrongValues();
            Run();
            foreach (var view in new[] { RegistryView.Registry32, RegistryView.Registry64 })
                using (var localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
                {
                    Assert.Equal(3, Get(localMachine, ADDINS + "WelreDor", "LoadBehavior"));
                    Assert.Equal(3, Get(localMachine, ADDINS + "QuabeLio2013AddIn", "LoadBehavior"));
                }
        }

        /// <summary>
        /// For user S-1-5-21-3, a 14.0 DoNotDisableAddinList entry for WelreDor is created with 1,
        /// the 16.0 entry goes from 0 to 1, startup item a naming WelreDor.dll is removed while b
        /// stays, and disabled item c is removed.
        /// </summary>
        [Fact]
        public void ResiliencyKeepsAddInEnabledAndRemovesItsItems()
        {
            SeedWrongValues();
            Run();
            var r14 = string.Format(RESILIENCY, "14.0");
            Assert.Equal(1, Get(Registry.Users, r14 + "DoNotDisableAddinList", "WelreDor"));
            Assert.Equal(1, Get(Registry.Users, string.Format(RESILIENCY, "16.0") + "DoNotDisableAddinList", "QuabeLio2013AddIn"));
            using (var startupItems = Registry.Users.OpenSubKey(r14 + "StartupItems"))
                Assert.Equal(new[] { "b" }, startupItems.GetValueNames());
            using (var disabledItems = Registry.Users.OpenSubKey(r14 + "DisabledItems"))
                Assert.Empty(disabledItems.GetValueNames());
            Assert.Contains(log, m => m.StartsWith(@"Created HKEY_USERS\s-1-5-21-3\", StringComparison.OrdinalIgnoreCase) && m.EndsWith(@"DoNotDisableAddinList for WelreDor", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// A pass over an already corrected registry must log nothing, so every change the first
        /// pass makes leaves a state that needs no further change.
        /// </summary>
        [Fact]
        public void SecondRunChangesNothing()
        {
            SeedWrongValues();
            Run();
            log.Clear();
            Run();
            Assert.Empty(log);
        }

        /// <summary>
        /// Add-in keys holding only FriendlyName get no LoadBehavior added on either hive, and no
        /// message is logged.
        /// </summary>
        [Fact]
        public void MissingLoadBehaviorIsLeftAlone()
        {
            Set(Registry.Users, @"S-1-5-21-1\" + ADDINS + "WelreDor", "FriendlyName", "WelreDor", RegistryValueKind.String);
            Set(Registry.LocalMachine, ADDINS + "WelreDor", "FriendlyName", "WelreDor", RegistryValueKind.String);
            Run();
            Assert.Null(Get(Registry.Users, @"S-1-5-21-1\" + ADDINS + "WelreDor", "LoadBehavior"));
            Assert.Null(Get(Registry.LocalMachine, ADDINS + "WelreDor", "LoadBehavior"));
            Assert.Empty(log);
        }

        /// <summary>
        /// S-1-5-21-1 already has LoadBehavior 3 and no Office\14.0 key; the pass must not create
        /// that key for it, must still fix user S-1-5-21-3, and must log no error.
        /// </summary>
        [Fact]
        public void UserWithoutResiliencyKeyIsSkipped()
        {
            Set(Registry.Users, @"S-1-5-21-1\" + ADDINS + "WelreDor", "LoadBehavior", 3);
            Set(Registry.Users, string.Format(RESILIENCY, "14.0") + "StartupItems", "a", Item("WelreDor.dll"), RegistryValueKind.Binary);
            Run();
            Assert.Null(Registry.Users.OpenSubKey(@"S-1-5-21-1\Software\Microsoft\Office\14.0"));
            Assert.Equal(1, Get(Registry.Users, string.Format(RESILIENCY, "14.0") + "DoNotDisableAddinList", "WelreDor"));
            Assert.DoesNotContain(log, m => m.StartsWith("error: "));
        }

        /// <summary>
        /// User S-1-5-21-4 holds a string StartupItems value, so a cast error is logged and that
        /// user's disabled item c stays, while S-1-5-21-3's startup item a is still removed.
        /// </summary>
        [Fact]
        public void NonBinaryStartupItemEndsOnlyThatUsersPass()
        {
            var other = @"S-1-5-21-4\Software\Microsoft\Office\14.0\Outlook\Resiliency\";
            Set(Registry.Users, other + "StartupItems", "x", "WelreDor.dll", RegistryValueKind.String);
            Set(Registry.Users, other + "DisabledItems", "c", Item("WelreDor.dll"), RegistryValueKind.Binary);
            Set(Registry.Users, string.Format(RESILIENCY, "14.0") + "StartupItems", "a", Item("WelreDor.dll"), RegistryValueKind.Binary);
            Run();
            Assert.Equal(Item("WelreDor.dll"), Get(Registry.Users, other + "DisabledItems", "c"));
            Assert.Null(Get(Registry.Users, string.Format(RESILIENCY, "14.0") + "StartupItems", "a"));
            Assert.Contains(log, m => m.StartsWith("error: System.InvalidCastException"));
        }
    }
}
