/*
 * Hosts the booking add-in inside Outlook and hands it the session data it needs. The type
 * initializer sets process-wide state once, and the generated VSTO sequence (constructor,
 * Initialize, FinishInitialization) wires the Startup and Shutdown handlers through
 * InternalStartup. PerformInitialization builds a BookingAddInWrapper over this instance and
 * passes it to AddInRunner.Run. When DebugMode is on, it first starts a local FakeHttpServer that
 * answers the booking service URLs with canned replies. Booking code reads the current user's
 * name, address, entry ID and Exchange mode through CurrentProfile, Resolve and the other
 * interface members; ThisAddIn_Shutdown stops the runner and disposes the stub server.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Permissions;
using System.Threading;
using System.Windows.Forms;

using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;

using Tallerel;
using Tallerel.Configuration;
using Tallerel.Diagnostics;
using Tallerel.Localization;
using Tallerel.Net.Server;

using QuabeLio.Localization;
using QuabeLio.Mapi;
using QuabeLio.Run;
using QuabeLio.Booking;

using Log = Tallerel.Log;
using Outlook = Microsoft.Office.Interop.Outlook;
using Exception = System.Exception;
using Action = System.Action;
using Localizer = QuabeLio.Localization.Localizer;

namespace QuabeLio
{
    [global::Microsoft.VisualStudio.Tools.Applications.Runtime.StartupObjectAttribute(0)]
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public sealed partial class ThisAddIn : global::Microsoft.Office.Tools.Outlook.OutlookAddInBase, IBookingOutlookAddIn, IOutlookAddIn

    {
        /// <summary>
        /// Runs once, before the first use of the type, so the static stopwatch measures from type
        /// load until ThisAddIn_Shutdown stops it.
        /// </summary>
        static ThisAddIn()
        {
            stopwatch = Stopwatch.StartNew();
            DebugAssertFailedLoggingTraceListener.Enable();
            // Any exception from the SecurityProtocol setter is swallowed, because an exception
            // escaping a type initializer would surface as TypeInitializationException and make
            // the whole class unusable.
            try
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            }
            catch
            {
            }
            // Keeps TimeZoneInfo.Local and the culture data current when the system clock or zone
            // changes; the handler is registered once per process because it lives in the type
            // initializer.
            SystemEvents.TimeChanged += (s, e) =>
            {
                var previousTimeZone = TimeZoneInfo.Local.Id;
                // Both caches must be cleared before reading the zone a second time, otherwise
                // TimeZoneInfo.Local returns the cached zone and the comparison below never sees a
                // change.
                CultureInfo.CurrentCulture.ClearCachedData();
                TimeZoneInfo.ClearCachedData();
                var currentTimeZone = TimeZoneInfo.Local.Id;
                if (previousTimeZone != currentTimeZone)
                {
                    Log.Info(OutlookAddInLogEvents.TimeZoneChanged, "Time zone was changed on client.", new { PreviousTimeZone = previousTimeZone, CurrentTimeZone = currentTimeZone });
                }
            };
        }

        /// <summary>
        /// Declines activation when no Explorer window exists, so the add-in does not load when
        /// Outlook runs without UI.
        /// </summary>
        public bool ShouldBeActivated(IOutlookContext context)
        {
            if (IsOutlookInHeadlessMode())
            {
                LogHeadlessMode();
                return false;
            }
            return true;
        }

        private void LogHeadlessMode()
        {
            Log.Info(UncategorizedLogEvents.Uncategorized_480, "Outlook started in headless mode (i.e. automation, thus no UI). Addin loading stoppped.");
        }

        public OutlookProfile CurrentProfile
        {
            get
            {
                // Built on first access and cached; if one of the getters throws
                // (GetSessionUserDistinguisedName can), the field stays null and the next access
                // tries again.
                return currentProfile ?? (currentProfile = new OutlookProfile(GetSessionUserDisplayName(), GetSessionUserDistinguisedName(), GetSessionUserEntryID(),
                                                                               GetSessionUserEmailAddress(), IsExchangeProfile(), IsRunningInNonCachedExchangeMode()));
            }
        }

        public OutlookUIFactory UIFactory
        {
            // Each access returns a new OfficeUIFactory rather than a shared one;
            // ApplicationSettingsProvider below works the same way.
            get { return new OfficeUIFactory(); }
        }

        public IApplicationSettings ApplicationSettingsProvider
        {
            get { return new ApplicationSettingsProvider(); }
        }

        /// <summary>
        /// Resolves participants against OutlookContext.Current at call time, so it depends on that
        /// context having been set up first.
        /// </summary>
        public IParticipantResolver CreateParticipantResolver()
        {
            return ParticipantResolver.Create(OutlookContext.Current);
        }

        /// <summary>
        /// A minimal type lookup that knows exactly one service: asking for
        /// IExchangeResourceSynchronizer returns a new ExchangeResourceSynchronizer on every call,
        /// and any other T throws NotSupportedException.
        /// </summary>
        public T Resolve<T>()
        {
            object resolvedInstance;

            if (typeof(T) == typeof(IExchangeResourceSynchronizer))
                resolvedInstance = new ExchangeResourceSynchronizer();
            else
                throw new NotSupportedException("Cannot Resolve type: " + typeof(T).FullName);

            return (T)resolvedInstance;
        }

        public Version OutlookProductVersion
        {
            // Parses the product version that Windows Forms reports for the host process; the
            // Version constructor throws if that text is not two to four dotted numbers.
            get { return new Version(System.Windows.Forms.Application.ProductVersion); }
        }

        public OlExchangeConnectionMode ExchangeConnectionMode
        {
            get { return Application.Session.ExchangeConnectionMode; }
        }

        /// <summary>
        /// Every exception from the steps below is logged and reported to the user through
        /// Notifier, and none is rethrown, so a failed start leaves Outlook running without the
        /// add-in.
        /// </summary>
        private void PerformInitialization()
        {
            try
            {
                // This local stopwatch hides the static one and measures only this method, as the
                // final log entry states.
                var stopwatch = Stopwatch.StartNew();
                Log.Info(OutlookAddInLogEvents.InitializationStarted, "AddIn initialization started");

                var bookingAddInWrapper = new BookingAddInWrapper<ThisAddIn>(this);

                // startedInHeadlessMode and vs2010FixResult are set before this method runs; here
                // they are only logged.
                if (startedInHeadlessMode)
                {
                    Log.Info(OutlookAddInLogEvents.ApplicationStartedInHeadlessMode, "Application was started in headless mode. Initialization continues, as UI is now available.");
                }

                // Fix.Fixed means the registry Manifest value was rewritten on this start, and
                // Fix.CannotFix means writing it failed; the other results produce no log entry.
                if (vs2010FixResult.AppliedFix == Fix.Fixed)
                {
                    Log.Info(OutlookAddInLogEvents.Vs2010ManifestUriSchemeWasUpdatedInRegistry, "Manifest uri scheme was updated in registry to fix compatibility with VSTO 4.0 (Visual Studio 2010 Tools for Office Runtime)");
                }
                else if (vs2010FixResult.AppliedFix == Fix.CannotFix)
                {
                    Log.Error(OutlookAddInLogEvents.Vs2010ManifestUriSchemeWasNotUpdated, "Manifest uri scheme could NOT be updated in registry to fix compatibility with VSTO 4.0 (Visual Studio 2010 Tools for Office Runtime). However the issue was not detected, which means that VSTO 4.0 hasn't been installed on the machine yet.");
                }

                // Reads the DebugMode application setting, which defaults to false, so the stub
                // server exists only when the setting is explicitly enabled.
                if (AppConfiguration.GetSetting<bool>("DebugMode", false))
                {
                    Log.Info(OutlookAddInLogEvents.DebugModeEnabled, "Debug mode is enabled");
                    try
                    {
                        // expect requests targeting this url:
                        httpServer = new FakeHttpServer(ProcessInfo.IsElevated ? "*" : "localhost");

                        httpServer.ContinueOnFailedExpectation = true;
                        // Each Stub pairs an HTTP method and path with a canned reply, so the
                        // booking client can connect, authenticate, list resources and complete a
                        // booking without a real server.
                        httpServer.Stub(new ApiExpectation
                                            {
                                                Method = "GET",
                                                Url = "/Booking.NET/OutlookService.mvc/Connect",
                                                Response = new ApiResponse
                                                               {
                                                                   ContentType = "application/json",
                                                                   Body = "{\"ServerVersion\":{\"Major\":2,\"Minor\":3,\"Build\":0,\"Revision\":4064},\"AuthenticationMode\":1,\"Suspended\":false,\"SuspendedReason\":\"\",\"DisabledModules\":null,\"Message\":null,\"OutlookAuthCookieName\":\".ASPXAUTHOutlook\",\"WebAuthCookieName\":\".ASPXAUTH\",\"Settings\":{}}",
                                                               }
                                            });

                        httpServer.Stub(new ApiExpectation { Method = "POST", Url = "/Booking.NET/OutlookService.mvc/Authenticate", Response = "" });
                        httpServer.Stub(new ApiExpectation { Method = "GET", Url = "/Booking.NET/OutlookService.mvc/CheckForNewVersion", Response = "" });

                        httpServer.Stub(new ApiExpectation { Method = "POST", Url = "/Booking.NET/OutlookService.mvc/GetMeetingIdByAppointmentId", Response = "-1" });
                        // The expected request body embeds the current user's distinguished name,
                        // so this stub needs OutlookContext.Current to be set up already.
                        httpServer.Stub(new ApiExpectation { Method = "POST", Url = "/Booking.NET/OutlookService.mvc/GetUserIdByDistinguishedName", Request = "distinguishedName=" + ((OutlookAddInInfo)OutlookContext.Current.AddInInfo).UserDistinguishedName, Response = "1" });
                        httpServer.Stub(new ApiExpectation { Method = "POST", Url = "/Booking.NET/OutlookService.mvc/GetOtherResourceList", Response = new ApiResponse { ContentType = "application/json", Body = "[{\"Id\":11,\"Name\":\"AV projektor\",\"Available\":true,\"Location\":\"Kobenhavn\",\"LocationId\":2,\"Category\":\"Projektorer\",\"Capacity\":0,\"ImageName\":\"av_projector.png\"}]" } });
                        httpServer.Stub(new ApiExpectation { Method = "POST", Url = "/Booking.NET/OutlookService.mvc/GetResourceList", Response = new ApiResponse { ContentType = "application/json", Body = "[{\"Id\":1,\"Name\":\"Saturn\",\"Available\":true,\"Location\":\"Kobenhavn\",\"LocationId\":2,\"Category\":\"Int. Lokaler\",\"Capacity\":20,\"ImageName\":\"room_saturn.png\"}]" } });
                        httpServer.Stub(new ApiExpectation { Method = "POST", Url = "/Booking.NET/OutlookService.mvc/Synchronize", Response = "" });

                        httpServer.Stub(new ApiExpectation { Method = "POST", Url = "/Booking.NET/Outlook.mvc/NewWorkflow", Response = new ApiResponse { RedirectLocation = "/Booking.NET/Finalization.mvc/Finalized" } });
                        httpServer.Stub(new ApiExpectation { Method = "GET", Url = "/Booking.NET/Finalization.mvc/Finalized", Response = "<input id=\"CompletionData\" name=\"CompletionData\" type=\"hidden\" value=\"{&quot;Location&quot;:&quot;Pluto, Kobenhavn&quot;,&quot;OutlookEntryId&quot;:&quot;06c84a23-5bea-414f-8a2a-3d6ca98b38c0&quot;,&quot;MeetingPeriod&quot;:{&quot;Start&quot;:&quot;\\/Date(1293451200000+0100)\\/&quot;,&quot;End&quot;:&quot;\\/Date(1293454800000+0100)\\/&quot;,&quot;TimeZone&quot;:&quot;Romance Standard Time&quot;},&quot;BookingInfo&quot;:[{&quot;Id&quot;:7,&quot;Name&quot;:&quot;Pluto&quot;,&quot;Quantity&quot;:1,&quot;BookingPeriod&quot;:&quot;27-12-2010 13:00 - 14:00&quot;}]}\" />" });
                        httpServer.Stub(new ApiExpectation { Method = "POST", Url = "/Booking.NET/OutlookService.mvc/GetMeetingInfoByAppointmentId", Response = new ApiResponse { ContentType = "application/json", Body = "{\"Location\":\"Pluto, Kobenhavn\",\"OutlookEntryId\":\"fd2c6f6e-fc5e-4156-849e-b2e6f73c745b\",\"MeetingPeriod\":{\"Start\":\"\\/Date(1294059600000+0100)\\/\",\"End\":\"\\/Date(1294063200000+0100)\\/\",\"TimeZone\":\"Romance Standard Time\"},\"BookingInfo\":[{\"Id\":8,\"Name\":\"Pluto\",\"Quantity\":1,\"BookingPeriod\":\"03-01-2011 14:00 - 15:00\"}]}" } });
                        // MessageBox.Show is modal, so initialization waits here until the user
                        // dismisses the warning.
                        MessageBox.Show(string.Format("Warning: Running in DebugMode ({0})", ProcessInfo.IsElevated ? "Elevated" : "Non-elevated"));
                    }
                    catch (Exception e)
                    {
                        Log.Error(OutlookAddInLogEvents.CouldNotSetupFakeHttpServer, "Could not setup FakeHttpServer.", e);
                    }
                }

                // Hands control to the booking add-in; the Explorer count and the elapsed time are
                // logged only after Run returns normally.
                AddInRunner.Run(bookingAddInWrapper);

                Log.Info(OutlookAddInLogEvents.ExplorerCount, "Outlook Explorer count", new { Count = Application.Explorers.Count });
                stopwatch.Stop();
                Log.Info(OutlookAddInLogEvents.StartAddIn, "AddIn initialization (excluding VSTO preparation of AddIn", new { Milliseconds = stopwatch.ElapsedMilliseconds });
            }
            catch (Exception ex)
            {
                // Application.Explorers.Count is read again inside the catch, so an exception from
                // that COM call would escape this handler.
                Log.Error(OutlookAddInLogEvents.InitializationError, "An error occurred while initializing the addin.", new { Count = Application.Explorers.Count }, ex);
                Notifier.Error(Localizer.Localize(Messages.ErrorInitializeAddin));
            }
        }

        private ILocalizer CreateLocalizer()
        {
            // Localizes with Outlook's UI language from CurrentCulture, not with the thread
            // culture.
            return new DefaultLocalizer(new DefaultLocalizationResourceProvider(), CurrentCulture);
        }

        /// <summary>
        /// Performs cleanup tasks when the addin is unloaded from Outlook (i.e. addin-notifier is closed).
        /// </summary>
        private void ThisAddIn_Shutdown(object sender, EventArgs e)
        {
            // The stub server is disposed before, and outside, the try block, so an exception from
            // Dispose skips AddInRunner.Stop and is not logged by the catch below.
            if (httpServer != null)
                httpServer.Dispose();
            try
            {
                var stopwatch = Stopwatch.StartNew();
                AddInRunner.Stop();
                // Stops the static stopwatch started in the type initializer; the Milliseconds
                // logged below come from the local stopwatch and cover only AddInRunner.Stop.
                ThisAddIn.stopwatch.Stop();
                Log.Info(OutlookAddInLogEvents.StopAddIn, "AddIn shutdown", new { Milliseconds = stopwatch.ElapsedMilliseconds });
            }
            catch (Exception ex)
            {
                Log.Error(OutlookAddInLogEvents.ErrorWhenStoppingAddIn, "An error occurred while stopping the addin", ex);
            }
        }

        private bool IsOutlookInHeadlessMode()
        {
            // application may be started truly headless, in which case Outlook.Application.Explorers.Count will return 0
            return Application.Explorers.Count == 0;
        }

        private string GetSessionUserDisplayName()
        {
            try
            {
                return Application.Session.CurrentUser.Name;
            }
            catch (Exception e)
            {
                Log.Error(OutlookAddInLogEvents.UnableToDetermineDisplayName, "Could not determine session user display name.", e);
                return string.Empty;
            }
        }

        /// <summary>
        /// Reads the address of the current user, and if that COM call throws, derives the legacy
        /// Exchange distinguished name from store entry IDs instead.
        /// </summary>
        private string GetSessionUserDistinguisedName()
        {

            try
            {
                return Application.Session.CurrentUser.Address;
            }
            catch (Exception e)
            {
                Log.Info(OutlookAddInLogEvents.UnableToDetermineDistinguishedName, "Could not determine session user distinguished name normally. Attempting discovery of distinguished name by enumerating session folders.");

                // Walks the session's top-level folders in order and returns the first non-empty
                // name parsed from a folder's PR_STORE_ENTRYID, so with several stores the first
                // one that parses wins.
                foreach (Outlook.MAPIFolder folder in Application.Session.Folders)
                {
                    var helper = new MapiHelper();
                    dynamic entryId = helper.GetProperty(folder.MAPIOBJECT, PropTag.PR_STORE_ENTRYID).DecodedString;
                    dynamic distinguishedName = Utils.ParseLegacyExchangeDistinguishedNameFromStoreEntryId(entryId);
                    if (!string.IsNullOrEmpty(distinguishedName))
                        return distinguishedName;
                }
                // Reached only when no folder yields a name; the original exception is kept as the
                // inner exception, and the throw propagates up to CurrentProfile.
                throw new Exception("Could not obtain session user distinguished name", e);
            }
        }

        private string GetSessionUserEntryID()
        {
            try
            {
                return Application.Session.CurrentUser.EntryID;
            }
            catch (Exception e)
            {
                Log.Error(OutlookAddInLogEvents.UnableToDetermineSessionEntryId, "Could not determine session user entry ID.", e);
                return string.Empty;
            }
        }

        /// <summary>
        /// An address entry type of "EX" marks an Exchange user; when AddressEntry cannot be read,
        /// the result falls back to whether a legacy distinguished name can be parsed from
        /// GetSessionUserDistinguisedName, which may itself throw.
        /// </summary>
        private bool IsExchangeProfile()
        {
            try
            {
                return Application.Session.CurrentUser.AddressEntry.Type == "EX";
            }
            catch (Exception)
            {
                // possible exceptions:
                //  - {"The operation failed.  An object could not be found."}
                //  - {"Das Objekt wurde nicht gefunden."}
                return !string.IsNullOrEmpty(Utils.ParseLegacyExchangeDistinguishedNameFromStoreEntryId(GetSessionUserDistinguisedName()));
            }
        }

        private bool IsRunningInNonCachedExchangeMode()
        {
            // olOnline is Outlook's online mode, in which mail is not cached locally, so cached
            // and offline modes both return false.
            return Application.Session.ExchangeConnectionMode == OlExchangeConnectionMode.olOnline;
        }

        /// <summary>
        /// Returns one of four results: NotApplicable for other assembly names, Fixed when the
        /// Manifest value was prefixed, CannotFix when any step threw, and AlreadyFixed when the
        /// prefix was already present.
        /// </summary>
        private FixResult FixVisualStudio2010ToolsForOfficeManifestUriSchemeIssue()
        {
            var assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
            if (assemblyName != "WelreDor") // currently this fix is Outlook 2007 only
                return FixResult.NotApplicable;

            var fixApplied = false;
            // The detection check runs before the registry is touched, so IssueDetected reflects
            // the state at startup whatever happens to the write.
            var issueDetected = VisualStudio2010ToolsForOfficeCompatibilityIssueDetected();
            try
            {
                // The key is under HKEY_CURRENT_USER and opened writable; a missing key yields
                // null and a missing value leaves the string null, and the resulting exception is
                // caught below as CannotFix.
                using (var registryKey = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Office\\Outlook\\Addins\\" + assemblyName, true))
                {
                    var maniFestRegKeyValue = registryKey.GetValue("Manifest") as string;

                    // this may throw UnauthorizedAccessException
                    if (!maniFestRegKeyValue.StartsWith("file:///"))
                    {
                        registryKey.SetValue("Manifest", "file:///" + maniFestRegKeyValue);
                        fixApplied = true;
                    }
                }
            }
            catch (Exception) // Access to the registry key 'Software\Microsoft\Office\Outlook\Addins\QuabeLio2010AddIn' is denied
            {
                // Any failure, including a denied registry write, produces CannotFix, and
                // PerformInitialization logs that as an error.
                return new FixResult { AppliedFix = Fix.CannotFix, IssueDetected = issueDetected };
            }

            if (fixApplied)
            {
                return new FixResult { AppliedFix = Fix.Fixed, IssueDetected = issueDetected };
            }

            // The shared AlreadyFixed instance carries no IssueDetected value, unlike the two
            // results created above.
            return FixResult.AlreadyFixed;
        }

        private bool VisualStudio2010ToolsForOfficeCompatibilityIssueDetected()
        {
            try
            {
                // The section name does not matter: GetSection returns null for an unknown section
                // but must parse the configuration file first, so an exception here means the file
                // could not be read in its current format.
                ConfigurationManager.GetSection("irrelevant");
                return false;
            }
            catch (Exception) // Microsoft VS 2010 Tools for Office Runtime: Configuration file format not supported exception
            {
                return true;
            }
        }

        public string GetSessionUserEmailAddress()
        {
            // Outlook's Accounts collection is 1-based, so this is the first configured account's
            // SMTP address.
            return Application.Session.Accounts[1].SmtpAddress;
        }

        public CultureInfo CurrentCulture
        {
            get
            {
                // The indexer returns the LCID of Outlook's UI language, and a new CultureInfo is
                // built on every access.
                return new CultureInfo(Application.LanguageSettings[MsoAppLanguageID.msoLanguageIDUI]);
            }
        }

        /// <summary>
        /// Called from FinishInitialization before OnStartup, so both handlers are attached before
        /// Startup is raised.
        /// </summary>
        private void InternalStartup()
        {
            this.Startup += new System.EventHandler(ThisAddIn_Startup);
            this.Shutdown += new System.EventHandler(ThisAddIn_Shutdown);
        }

        private
        class ExecuteOnce
        {
            /// <summary>
            /// Starts at 1 and becomes 0 on the first Execute; once it is 0, no later call can run
            /// the action.
            /// </summary>
            private int _isFirstTime = 1;
            private Action _action;

            public ExecuteOnce(Action action)
            {
                if (action == null)
                {
                    throw new ArgumentNullException("action");
                }
                _action = action;
            }

            public void Execute()
            {
                // Interlocked.Exchange reads the old value and stores 0 in one atomic step, so
                // even with concurrent callers only one of them sees 1 and runs the action; if
                // that action throws, it is not retried.
                if ((1 == Interlocked.Exchange(ref _isFirstTime, 0)))
                {
                    _action();
                }
            }
        }

        private partial class FixResult
        {
            static FixResult()
            {
                // These two shared instances are returned by reference from
                // FixVisualStudio2010ToolsForOfficeManifestUriSchemeIssue instead of allocating
                // new results.
                NotApplicable = new FixResult { AppliedFix = Fix.NotApplicable };
                AlreadyFixed = new FixResult { AppliedFix = Fix.AlreadyFixed };
            }
        }

        #region VSTO generated code

        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "11.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        protected override void Initialize()
        {
            // The host Application must be obtained before Globals.ThisAddIn is published, because
            // the members of this class read Application.
            base.Initialize();
            this.Application = base.GetHostItem<global::Microsoft.Office.Interop.Outlook.Application>(typeof(global::Microsoft.Office.Interop.Outlook.Application), "Application");
            global::QuabeLio.Globals.ThisAddIn = this;
            System.Windows.Forms.Application.EnableVisualStyles();
            this.InitializeCachedData();
            // Uses Globals.Factory, which the constructor set, so the constructor must run before
            // Initialize.
            this.InitializeControls();
            this.InitializeComponents();
            this.InitializeData();
        }

        #region VSTO-generated duplicates, changed access modifiers

        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "11.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        protected override void FinishInitialization()
        {
            // Handlers are attached before OnStartup so that ThisAddIn_Startup receives the
            // Startup event.
            this.InternalStartup();
            this.OnStartup();
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "11.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        protected override void InitializeDataBindings()
        {
            // BindToData runs between BeginInit and EndInit so that the bound members are updated
            // inside one initialization bracket.
            this.BeginInitialization();
            this.BindToData();
            this.EndInitialization();
        }
        #endregion

        #region VSTO generated code

        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "11.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        private void InitializeCachedData()
        {
            // Without a DataHost nothing is cached; with one, cached values are restored only
            // after the host reports its cache as initialized.
            if ((this.DataHost == null))
            {
                return;
            }
            if (this.DataHost.IsCacheInitialized)
            {
                this.DataHost.FillCachedData(this);
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "11.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        private void InitializeData()
        {
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "11.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        private void BindToData()
        {
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        private void StartCaching(string MemberName)
        {
            // StartCaching, StopCaching, IsCached and NeedsFill all pass this instance to DataHost
            // together with a member name.
            this.DataHost.StartCaching(this, MemberName);
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        private void StopCaching(string MemberName)
        {
            this.DataHost.StopCaching(this, MemberName);
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        private bool IsCached(string MemberName)
        {
            return this.DataHost.IsCached(this, MemberName);
        }

        /// <summary>
        /// DO NOT REMOVE. Begin initialization for design time instances of \AddIn\ThisAddIn.cs:ThisAddIn containing control, component,
        /// or data binding instances.
        /// </summary>
        /// <remarks>
        /// ThisAddIn should provide a constructor with the following signature:
        ///    (Microsoft.Office.Tools.Outlook.Factory factory, System.IServiceProvider serviceProvider)
        /// </remarks>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "11.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        private void BeginInitialization()
        {
            // The add-in's init bracket opens before the task panes' bracket, and
            // EndInitialization closes them in reverse order.
            this.BeginInit();
            this.CustomTaskPanes.BeginInit();
        }

        /// <summary>
        /// DO NOT REMOVE. End initialization for design time instances of \AddIn\ThisAddIn.cs:ThisAddIn containing control, component,
        /// or data binding instances.
        /// </summary>
        /// <remarks>
        /// ThisAddIn should provide a constructor with the following signature:
        ///    (Microsoft.Office.Tools.Outlook.Factory factory, System.IServiceProvider serviceProvider)
        /// </remarks>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "11.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        private void EndInitialization()
        {
            this.CustomTaskPanes.EndInit();
            this.EndInit();
        }

        /// <summary>
        /// ThisAddIn should provide a constructor with the following signature:
        ///    (Microsoft.Office.Tools.Outlook.Factory factory, System.IServiceProvider serviceProvider)
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        public ThisAddIn(global::Microsoft.Office.Tools.Outlook.Factory factory, global::System.IServiceProvider serviceProvider) :
                base(factory, serviceProvider, "AddIn", "ThisAddIn")
        {
            // Type.Missing is the placeholder passed for omitted optional COM parameters.
            missing = global::System.Type.Missing;
            global::QuabeLio.Globals.Factory = factory;
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "11.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        private void InitializeControls()
        {
            // Creates the task pane collection that BeginInitialization, EndInitialization and
            // OnShutdown use afterwards.
            this.CustomTaskPanes = global::QuabeLio.Globals.Factory.CreateCustomTaskPaneCollection(null, null, "CustomTaskPanes", "CustomTaskPanes", this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "11.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        private void InitializeComponents()
        {
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        private bool NeedsFill(string MemberName)
        {
            return this.DataHost.NeedsFill(this, MemberName);
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "11.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        protected override void OnShutdown()
        {
            // Task panes are disposed before the base shutdown runs.
            this.CustomTaskPanes.Dispose();
            base.OnShutdown();
        }
        #endregion

        #endregion

        void initialization_Explorers_NewExplorer(Microsoft.Office.Interop.Outlook.Explorer explorer)
        {
            // Runs the initialization object's Execute each time Outlook opens a new Explorer
            // window.
            initialization.Execute();
        }
    }
}
