using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using QuabeLio.Booking;
using QuabeLio.Descriptors;
using QuabeLio.Mapi;
using QuabeLio.Net;
using QuabeLio.UI;
using QuabeLio.Web;
using Tallerel;
using Tallerel.Interchange;
using Tallerel.Processing;

namespace QuabeLio.Net
{
    public abstract class TallerelAddInModule<TAddIn>
    {
        protected TallerelAddInModule(ITallerelHttpSession session) { }
        protected TAddIn AddIn { get; }
        protected IApplicationSettings ApplicationSettings { get; }
        protected IConnectivity Connectivity { get; }
        protected IOutlookContext Context { get; }
        public virtual void Dispose() { throw new NotImplementedException(); }
        protected virtual InitializationResult DoInitialization() { throw new NotImplementedException(); }
        protected ITallerelHttpSession HttpSession { get; }
        public virtual bool IntializeOnMainThread { get; }
        protected bool IsAddInSuspended { get; }
        protected bool IsModuleDisabled { get; }
        protected AddInMenu Menu { get; }
        protected virtual void OnAddInSuspended(AddInSuspension suspension) { throw new NotImplementedException(); }
        protected virtual void OnConnectivityChanged() { throw new NotImplementedException(); }
        protected virtual void OnModuleSuspended() { throw new NotImplementedException(); }
        protected void ShowScenario(BrowserScenario scenario) { throw new NotImplementedException(); }
    }
}
