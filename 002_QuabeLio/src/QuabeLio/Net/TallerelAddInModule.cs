using System;
using QuabeLio.Booking;
using QuabeLio.Web;
using Tallerel;

namespace QuabeLio.Net
{
    /// <summary>
    /// A part of the add-in that AddInRunner creates (with the constructor arguments it asks for), attaches to the
    /// add-in, its menu and the connection, initializes in InitializationOrder and tells of connectivity changes.
    /// </summary>
    public abstract class TallerelAddInModule<TAddIn> : IDisposable
    {
        protected TallerelAddInModule(ITallerelHttpSession session)
        {
            HttpSession = session;
        }

        protected TAddIn AddIn { get; private set; }
        protected IApplicationSettings ApplicationSettings { get; private set; }
        protected IConnectivity Connectivity { get; private set; }
        protected IOutlookContext Context { get; private set; }
        protected ITallerelHttpSession HttpSession { get; private set; }
        protected AddInMenu Menu { get; private set; }

        public virtual bool IntializeOnMainThread { get { return false; } }

        protected bool IsAddInSuspended { get { return Connectivity.Token.GetAddInSuspension() != null; } }
        protected bool IsModuleDisabled { get { return Connectivity.Token.IsModuleDisabled(GetType().Name); } }

        internal void Attach(TAddIn addIn, IOutlookContext context, IConnectivity connectivity, IApplicationSettings settings, AddInMenu menu)
        {
            AddIn = addIn;
            Context = context;
            Connectivity = connectivity;
            ApplicationSettings = settings;
            Menu = menu;
        }

        internal InitializationResult Initialize()
        {
            return DoInitialization();
        }

        /// <summary>Relays a connectivity change: OnConnectivityChanged, then OnAddInSuspended when suspended, then OnModuleSuspended when this module is disabled.</summary>
        internal void NotifyConnectivityChanged()
        {
            OnConnectivityChanged();
            var suspension = Connectivity.Token.GetAddInSuspension();
            if (suspension != null)
                OnAddInSuspended(suspension);
            if (IsModuleDisabled)
                OnModuleSuspended();
        }

        public virtual void Dispose() { }
        protected virtual InitializationResult DoInitialization() { return InitializationResult.OK; }
        protected virtual void OnAddInSuspended(AddInSuspension suspension) { }
        protected virtual void OnConnectivityChanged() { }
        protected virtual void OnModuleSuspended() { }
        protected void ShowScenario(BrowserScenario scenario) { BrowserDialog.Show(scenario); }
    }
}
