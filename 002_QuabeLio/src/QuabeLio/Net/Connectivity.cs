/*
 * Keeps the add-in's link to the booking server. Connect GETs the Connect endpoint, stores what
 * the JSON answer says in properties and in a token, and may then authenticate by posting the
 * profile's distinguished name and stored password. Connect and Authenticate both run under one
 * lock and raise ConnectivityChanged after leaving it, whether or not they succeeded. A network or
 * parse failure clears both flags, while a rejected password clears only IsAuthenticated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json;
using QuabeLio.Booking;
using Tallerel;
using Tallerel.Interchange;

namespace QuabeLio.Net
{
    /// <summary>
    /// The add-in's state with the booking server: what Connect answered (authentication mode, suspension, disabled
    /// modules, cookie names, server-defined configuration) and whether the profile's user is authenticated.
    /// </summary>
    public class Connectivity : IConnectivity
    {
        const string Service = "Booking.NET/OutlookService.mvc/";
        readonly ITallerelHttpSession session;
        readonly IOutlookContext context;
        readonly IApplicationSettings settings;
        /// <summary>
        /// Serialises Connect and Authenticate, so the flags, the token and the configuration are
        /// never changed by two calls at once.
        /// </summary>
        readonly object sync = new object();

        public Connectivity(ITallerelHttpSession session, IOutlookContext context, IApplicationSettings settings)
        {
            this.session = session;
            this.context = context;
            this.settings = settings;
            // Before any Connect, Token is an empty token, with no suspension and no disabled
            // modules.
            Token = new ConnectivityToken(null, null);
            ServerDefinedConfiguration = new ServerDefinedConfiguration();
        }

        public event EventHandler ConnectivityChanged;

        public bool IsConnected { get; private set; }
        public bool IsAuthenticated { get; private set; }
        public AuthenticationMode AuthenticationMode { get; private set; }
        public string OutlookAuthCookieName { get; private set; }
        public string WebAuthCookieName { get; private set; }
        public IConnectivityToken Token { get; private set; }
        public ServerDefinedConfiguration ServerDefinedConfiguration { get; private set; }

        /// <summary>
        /// Reads the server's answer; then authenticates at once when the server identifies users itself or a
        /// password is stored for the profile.
        /// </summary>
        public bool Connect()
        {
            lock (sync)
            {
                try
                {
                    var answer = JsonConvert.DeserializeObject<ConnectAnswer>(session.Get(Service + "Connect"));
                    AuthenticationMode = answer.AuthenticationMode;
                    OutlookAuthCookieName = answer.OutlookAuthCookieName;
                    WebAuthCookieName = answer.WebAuthCookieName;
                    // A new token replaces the old one as a whole; a null DisabledModules becomes
                    // an empty list inside the token.
                    Token = new ConnectivityToken(answer.Suspended ? new AddInSuspension(answer.SuspendedReason) : null, answer.DisabledModules);
                    // A missing Settings object in the answer is replaced, so
                    // ServerDefinedConfiguration is never null.
                    ServerDefinedConfiguration = answer.Settings ?? new ServerDefinedConfiguration();
                    IsConnected = true;
                    // Authentication is reset on every successful connect and set again only by
                    // TryAuthenticate.
                    IsAuthenticated = false;
                    // Convert.ToString turns a missing ServerVersion into an empty string instead
                    // of throwing, as calling ToString on null would.
                    Log.Info(ConnectivityLogEvents.Connected, "Connected to the booking server",
                        new { Server = session.SiteUri, Version = Convert.ToString(answer.ServerVersion), answer.AuthenticationMode, answer.Suspended, answer.DisabledModules });

                    // In any other mode, authentication is tried only when the stored password is
                    // not the empty string; TryAuthenticate then runs inside the same lock.
                    if (AuthenticationMode == AuthenticationMode.AutomaticIdentification || GetPassword() != "") TryAuthenticate();
                }
                catch (Exception e) when (e is WebException || e is JsonException)
                {
                    // Only WebException and JsonException are caught here; any other exception
                    // leaves the lock and propagates, and ConnectivityChanged is then not raised.
                    IsConnected = IsAuthenticated = false;
                    Log.Error(ConnectivityLogEvents.ConnectFailed, "Could not connect to the booking server", e);
                }
            }
            // Raised after the lock is left, on the calling thread, for success and caught failure
            // alike.
            OnConnectivityChanged();
            return IsConnected;
        }

        public void Authenticate()
        {
            // Unlike Connect, this posts credentials without checking IsConnected or the
            // authentication mode first.
            lock (sync) TryAuthenticate();
            OnConnectivityChanged();
        }

        string DistinguishedName { get { return context.CurrentProfile.UserDistinguishedName; } }

        /// <summary>
        /// Read afresh on every call, so a password saved in the settings takes effect on the next
        /// Connect or Authenticate.
        /// </summary>
        string GetPassword() { return settings.GetPasswordForDistinguishedName(DistinguishedName); }

        /// <summary>Posts the profile's distinguished name with its stored password; the server answers with the auth cookie.</summary>
        void TryAuthenticate()
        {
            try
            {
                // Any PostForm call that returns without throwing counts as success; the response
                // body is not read here.
                session.PostForm(Service + "Authenticate", new Dictionary<string, string> { { "distinguishedName", DistinguishedName }, { "password", GetPassword() } });
                IsAuthenticated = true;
                Log.Info(ConnectivityLogEvents.Authenticated, "Authenticated " + DistinguishedName);
            }
            catch (WebException e)
            {
                IsAuthenticated = false;
                // An HTTP error answer (401) means wrong credentials; anything else means the server is gone.
                if (e.Status != WebExceptionStatus.ProtocolError) IsConnected = false;
                Log.Error(ConnectivityLogEvents.AuthenticationFailed, "Could not authenticate " + DistinguishedName, e);
            }
        }

        void OnConnectivityChanged()
        {
            var handler = ConnectivityChanged;
            // Copying the delegate first means a handler removed on another thread cannot leave a
            // null to invoke.
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// An immutable snapshot of the Connect answer's suspension and disabled modules, handed
        /// out as IConnectivityToken.
        /// </summary>
        class ConnectivityToken : IConnectivityToken
        {
            readonly AddInSuspension suspension;
            readonly string[] disabledModules;

            public ConnectivityToken(AddInSuspension suspension, string[] disabledModules)
            {
                this.suspension = suspension;
                this.disabledModules = disabledModules ?? new string[0];
            }

            /// <summary>
            /// Null unless the answer this token was built from had Suspended set.
            /// </summary>
            public AddInSuspension GetAddInSuspension() { return suspension; }

            /// <summary>
            /// Matching ignores case, so "Calendar" finds "calendar" in the disabled list.
            /// </summary>
            public bool IsModuleDisabled(string moduleName) { return disabledModules.Contains(moduleName, StringComparer.OrdinalIgnoreCase); }
        }

        /// <summary>
        /// Json.NET fills these public fields by name from the Connect response; any field the
        /// server leaves out keeps its zero or null default.
        /// </summary>
        class ConnectAnswer
        {
            public ServerVersionAnswer ServerVersion;
            public AuthenticationMode AuthenticationMode;
            public bool Suspended;
            public string SuspendedReason;
            public string[] DisabledModules;
            public string OutlookAuthCookieName;
            public string WebAuthCookieName;
            public ServerDefinedConfiguration Settings;
        }

        class ServerVersionAnswer
        {
            public int Major, Minor, Build, Revision;
            public override string ToString() { return string.Join(".", Major, Minor, Build, Revision); }
        }
    }

    /// <summary>
    /// Identifiers for the log entries Connectivity writes when connecting and authenticating.
    /// </summary>
    public enum ConnectivityLogEvents
    {
        Connected,
        ConnectFailed,
        Authenticated,
        AuthenticationFailed,
    }
}
