/*
 * Run first registers the shared services with IoC and subscribes to connectivity changes. It then
 * creates, attaches and initializes each module in turn. Every module joins the list before its
 * own initialization, so connectivity changes reach it from then on. Stop unsubscribes, then
 * disposes and forgets every module. The list is shared with the change handler, so each access to
 * it takes the lock. The handler notifies modules from a copy, outside the lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using QuabeLio.Booking;
using QuabeLio.Net;
using QuabeLio.Services;
using Tallerel;

namespace QuabeLio.Run
{
    /// <summary>
    /// Starts the add-in's modules: creates the shared services and the explorer menu, creates every module of the
    /// assembly, initializes them in InitializationOrder and relays connectivity changes to them.
    /// </summary>
    public static class AddInRunner
    {
        /// <summary>
        /// The modules in the order they were created and initialized.
        /// </summary>
        private static readonly List<TallerelAddInModule<ThisAddIn>> modules = new List<TallerelAddInModule<ThisAddIn>>();
        private static IConnectivity connectivity;

        public static void Run(BookingAddInWrapper<ThisAddIn> addInWrapper)
        {
            var addIn = addInWrapper.AddIn;
            var mainThread = Thread.CurrentThread;
            var mainContext = SynchronizationContext.Current;

            var context = OutlookContext.Create(addIn);
            var settings = addIn.ApplicationSettingsProvider;
            var session = new TallerelHttpSession(settings);
            connectivity = new Connectivity(session, context, settings);
            IoC.Register<ITallerelHttpSession>(session);
            IoC.Register(connectivity);
            IoC.Register(new AppointmentDescriptorCache());
            IoC.Register<IApplicationService>(new ApplicationService(session, connectivity));
            // These are the only things a module's constructor may ask for. Each parameter gets
            // the first service here whose type fits it, so asking for ITallerelHttpSession gets
            // the session. A parameter type that nothing fits makes First throw.
            var services = new object[] { session, new AddInUpdater(session), new TallerelCalendarEventQueue(session) };

            // subscribed first: ConnectivityModule's connect attempt may end while later modules still initialize
            connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
            var menu = new AddInMenu(addIn.UIFactory.CreateMenu(AddInMenu.MenuId, AddInMenu.MenuCaption));

            // Modules without the attribute count as 0, and ties are ordered by type name. So with
            // modules A (Order 5), B (none) and C (none), the order is B, C, A.
            var moduleTypes = typeof(AddInRunner).Assembly.GetTypes()
                .Where(t => !t.IsAbstract && typeof(TallerelAddInModule<ThisAddIn>).IsAssignableFrom(t))
                .OrderBy(t => t.GetCustomAttributes(typeof(InitializationOrderAttribute), false).Cast<InitializationOrderAttribute>().Select(a => a.Order).FirstOrDefault())
                .ThenBy(t => t.Name);
            foreach (var type in moduleTypes)
            {
                // A module type with anything but exactly one public constructor throws here. This
                // happens outside Initialize's try/catch, so it ends Run and no later module is
                // created. The same goes for an exception thrown by a constructor.
                var constructor = type.GetConstructors().Single();
                var arguments = constructor.GetParameters().Select(p => services.First(p.ParameterType.IsInstanceOfType)).ToArray();
                var module = (TallerelAddInModule<ThisAddIn>)constructor.Invoke(arguments);
                module.Attach(addIn, context, connectivity, settings, menu);
                // The module is added before it is initialized, so a change that comes during its
                // initialization still reaches it.
                lock (modules) modules.Add(module);

                if (module.IntializeOnMainThread && Thread.CurrentThread != mainThread && mainContext != null)
                    mainContext.Send(state => Initialize(module), null);
                else
                    Initialize(module);
            }
        }

        public static void Stop()
        {
            // Unsubscribing before disposing means a change raised after this point reaches no
            // module that is being disposed.
            if (connectivity != null)
                connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            connectivity = null;
            lock (modules)
            {
                foreach (var module in modules)
                    module.Dispose();
                // The count is logged before Clear empties the list.
                Log.Info(OutlookAddInLogEvents.ModulesDisposed, "Modules disposed", new { Count = modules.Count });
                modules.Clear();
            }
        }

        private static void Initialize(TallerelAddInModule<ThisAddIn> module)
        {
            // Recording the thread shows in the log whether the module was initialized on the main
            // thread.
            var data = new { Module = module.GetType().Name, Thread = Thread.CurrentThread.ManagedThreadId };
            try
            {
                var result = module.Initialize();
                Log.Info(OutlookAddInLogEvents.ModuleInitialized, "Module initialized: " + result, data);
            }
            catch (Exception e)
            {
                // one module failing leaves the others working
                Log.Error(OutlookAddInLogEvents.ModuleInitializationFailed, "Module could not be initialized", data, e);
            }
        }

        private static void Connectivity_ConnectivityChanged(object sender, EventArgs e)
        {
            TallerelAddInModule<ThisAddIn>[] current;
            // Working from a snapshot keeps the lock free while modules run their handlers. A
            // module added during the loop waits until the next change.
            lock (modules) current = modules.ToArray();
            foreach (var module in current)
                module.NotifyConnectivityChanged();
        }
    }
}
