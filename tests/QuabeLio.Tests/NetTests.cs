using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using QuabeLio.Net;
using Tallerel;
using Tallerel.Interchange;
using Xunit;

namespace QuabeLio.Tests
{
    /// <summary>
    /// The add-in's session and connectivity against the booking server stand-in (a process per test), with the
    /// add-in's own settings provider storing the profile's password.
    /// </summary>
    public class NetTests : IDisposable
    {
        /// <summary>
        /// Distinguished name of the stub profile; the tests store its password and a second one
        /// under this name plus "2".
        /// </summary>
        private const string Dn = "/o=Tallerel/ou=Exchange Administrative Group/cn=Recipients/cn=jdoe";
        /// <summary>
        /// The provider's type is not public, so it is created by reflection with nonPublic set.
        /// </summary>
        private readonly IApplicationSettings settings = (IApplicationSettings)Activator.CreateInstance(
            typeof(Connectivity).Assembly.GetType("QuabeLio.ApplicationSettingsProvider"), true);
        private Process server;
        private TallerelHttpSession session;
        /// <summary>
        /// Number of ConnectivityChanged events raised since Start.
        /// </summary>
        private int changes;

        public NetTests() { settings.SetPasswordForDistinguishedName(Dn, ""); }

        public void Dispose()
        {
            settings.SetPasswordForDistinguishedName(Dn, "");
            settings.SetPasswordForDistinguishedName(Dn + "2", "");
            // Server stays null when a test used "down", hence the check.
            if (server != null) { server.Kill(); server.Dispose(); }
        }

        /// <summary>
        /// Needs at least one option: "down" leaves the port with nothing listening, anything else
        /// starts the server with the options joined by spaces, so Start("") runs it with its
        /// defaults.
        /// </summary>
        private Connectivity Start(params string[] options)
        {
            var port = StandIns.FreePort();
            if (options[0] != "down")
                server = StandIns.StartServer(port, string.Join(" ", options));
            // SiteUrl is set by reflection, pointing the session at this test's port.
            settings.GetType().GetProperty("SiteUrl").SetValue(settings, "http://localhost:" + port + "/");
            session = new TallerelHttpSession(settings);
            var connectivity = new Connectivity(session, new Context(), settings);
            connectivity.ConnectivityChanged += delegate { changes++; };
            return connectivity;
        }

        [Fact]
        public void ConnectReadsTheServersAnswer()
        {
            var connectivity = Start("");

            Assert.True(connectivity.Connect());
            // Connect raises exactly one change, and with no stored password it does not
            // authenticate.
            Assert.Equal(1, changes);
            Assert.True(connectivity.IsConnected);
            Assert.False(connectivity.IsAuthenticated);
            Assert.Equal(AuthenticationMode.Password, connectivity.AuthenticationMode);
            Assert.Equal(".ASPXAUTHOutlook", connectivity.OutlookAuthCookieName);
            Assert.Equal(".ASPXAUTH", connectivity.WebAuthCookieName);
            Assert.True(connectivity.ServerDefinedConfiguration.ShowOpenInWebMenuItem);
            Assert.Null(connectivity.Token.GetAddInSuspension());
            Assert.False(connectivity.Token.IsModuleDisabled("SynchronizationModule"));
        }

        [Fact]
        public void LoginAuthenticatesWithThePasswordStoredForTheProfile()
        {
            var connectivity = Start("");
            connectivity.Connect();
            settings.SetPasswordForDistinguishedName(Dn, "secret");

            connectivity.Authenticate();

            Assert.True(connectivity.IsAuthenticated);
            // Connect and Authenticate each raised one change.
            Assert.Equal(2, changes);
            // A successful login leaves the Outlook auth cookie, by the name the server announced,
            // in the session's cookies.
            Assert.Contains(session.Cookies.Cast<Cookie>(), c => c.Name == connectivity.OutlookAuthCookieName);
        }

        [Fact]
        public void ConnectAuthenticatesAtOnceWithAStoredPassword()
        {
            // Storing the password before Connect makes Connect itself authenticate.
            settings.SetPasswordForDistinguishedName(Dn, "secret");
            var connectivity = Start("");

            connectivity.Connect();

            Assert.True(connectivity.IsAuthenticated);
        }

        [Fact]
        public void AnAccountWhoseNameStartsWithTheProfilesKeepsItsOwnPassword()
        {
            // The other entry's name starts with the profile's, and it is stored first so that
            // using the profile's entry must not touch it.
            settings.SetPasswordForDistinguishedName(Dn + "2", "other");
            settings.SetPasswordForDistinguishedName(Dn, "secret");
            var connectivity = Start("");

            connectivity.Connect();

            Assert.True(connectivity.IsAuthenticated);
            Assert.Equal("other", settings.GetPasswordForDistinguishedName(Dn + "2"));
        }

        [Fact]
        public void AutomaticIdentificationAuthenticatesWithoutAPassword()
        {
            var connectivity = Start("--auth-mode", "2");

            connectivity.Connect();

            // Auth mode 2 on the server makes the add-in authenticate with no password stored.
            Assert.Equal(AuthenticationMode.AutomaticIdentification, connectivity.AuthenticationMode);
            Assert.True(connectivity.IsAuthenticated);
        }

        [Fact]
        public void AWrongPasswordLeavesTheAddInConnectedButNotAuthenticated()
        {
            settings.SetPasswordForDistinguishedName(Dn, "wrong");
            var connectivity = Start("");

            // Connect still succeeds; only authentication fails with the stored password.
            Assert.True(connectivity.Connect());
            connectivity.Authenticate();

            Assert.False(connectivity.IsAuthenticated);
            Assert.True(connectivity.IsConnected);
        }

        [Fact]
        public void WithTheServerDownConnectFailsAndTellsSo()
        {
            var connectivity = Start("down");

            Assert.False(connectivity.Connect());
            // A failed connect still raises one change.
            Assert.Equal(1, changes);
            Assert.False(connectivity.IsConnected);
        }

        [Fact]
        public void TheServerSuspendsTheAddInWithAReasonAndDisablesModules()
        {
            // The reason is quoted so the server receives it as one argument.
            var connectivity = Start("--suspended", "\"Licence renewal pending\"", "--disable", "SynchronizationModule");

            connectivity.Connect();

            Assert.Equal("Licence renewal pending", connectivity.Token.GetAddInSuspension().SuspensionReason);
            Assert.True(connectivity.Token.IsModuleDisabled("SynchronizationModule"));
            Assert.False(connectivity.Token.IsModuleDisabled("AccountModule"));
        }

        private class Context : IOutlookContext
        {
            public OutlookProfile CurrentProfile { get { return new OutlookProfile("John Doe", Dn, "", "john.doe@tallerel.example", true, false); } }
            public void AddAppointmentItem(OutlookAppointmentItem appointmentItem) { }
            public IAddInInfo AddInInfo { get { return null; } }
            public IAppointmentContext CurrentAppointmentContext { get { return null; } }
            public OlExchangeConnectionMode ExchangeConnectionMode { get { return OlExchangeConnectionMode.olOnline; } }
            public OutlookAppointmentItem FindOpenAppointment(Func<OutlookAppointmentItem, bool> predicate) { return null; }
            public T Get<T>(string key) { return default(T); }
            public string GetEnvironmentDebugInfo() { return ""; }
            /// <summary>
            /// Returns null where the calendar tests' context returns an empty configuration.
            /// </summary>
            public ServerDefinedConfiguration GetServerDefinedConfiguration() { return null; }
            public OfficeVersion OfficeVersion { get { return OfficeVersion.Office_2010; } }
            public IWin32Window OutlookWindow { get { return null; } }
            public object this[string key] { set { } }
        }
    }
}
