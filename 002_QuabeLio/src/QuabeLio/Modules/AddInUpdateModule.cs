/*
 * Checks for add-in updates on a repeating timer and stops checking once an update is found or the
 * server says to check only once. The timer is created on the first connectivity change, fires at
 * once and then daily, and starts a download only while connected and when no download is running.
 * The updater reports back through UpdateResult, and its handler decides whether to stop the
 * timer.
 */
using System;
using System.Threading;
using Tallerel;
using QuabeLio.Booking;
using QuabeLio.Localization;
using QuabeLio.Net;
using Timer = System.Threading.Timer;

namespace QuabeLio.Modules
{
    [InitializationOrder(-10000)]
    public class AddInUpdateModule : TallerelAddInModule<ThisAddIn>
    {
        private Timer _timer;
        /// <summary>
        /// Guards creation of _timer, so concurrent connectivity changes still produce a single
        /// timer.
        /// </summary>
        private readonly object _lock;

        private readonly AddInUpdater _updater;

        public AddInUpdateModule(ITallerelHttpSession session, AddInUpdater updater) : base(session)
        {
            _lock = new object();
            _updater = updater;
        }

        protected override InitializationResult DoInitialization()
        {
            // Hooked here so the result of each timer-started download reaches HandleUpdateResult.
            _updater.UpdateResult += HandleUpdateResult;
            return InitializationResult.OK;
        }

        protected override void OnConnectivityChanged()
        {
            lock (_lock)
            {
                // Later connectivity changes reuse the existing timer, and the callback rechecks
                // the connection on every tick.
                if (_timer == null)
                {
                    _timer = new Timer(state =>
                    {
                        if (Connectivity.IsConnected && !_updater.IsDownloadInProgress)
                        {
                            _updater.DownloadUpdate();
                        }
                    }, null, TimeSpan.Zero, TimeSpan.FromDays(1));
                }
            }
        }

        private void HandleUpdateResult(object sender, AddInUpdateEventArgs e)
        {
            bool disableTimer = Context.GetServerDefinedConfiguration().CheckOnlyForAddInUpdatesOnce;

            if (AddInUpdateEventArgs.UpdateAvailable == e.Status)
            {
                Log.Info(UncategorizedLogEvents.Uncategorized_460, "Addin upgrade available");
                // The user is told about the new version only while the add-in is suspended;
                // otherwise the result is only logged.
                if (IsAddInSuspended)
                {
                    Notifier.Information(Messages.NewVersionAvailable.Localize());
                }
                disableTimer = true;
            }
            else
            {
                Log.Info(UncategorizedLogEvents.Uncategorized_461, "No update available");
            }

            if (disableTimer)
            {
                // An infinite due time and period stop further ticks without disposing the timer,
                // which Dispose still does.
                _timer.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }

        public override void Dispose()
        {
            // The timer is null if no connectivity change ever occurred, since that handler is the
            // only place it is created.
            if (_timer != null)
                _timer.Dispose();

            base.Dispose();
        }
    }
}
