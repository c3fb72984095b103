using System;
using System.IO;
using System.Threading;
using Newtonsoft.Json.Linq;
using QuabeLio.Net;
using Tallerel;

namespace QuabeLio.Booking
{
    /// <summary>
    /// Asks the server for a newer add-in version and downloads it into the user's Tallerel folder.
    /// </summary>
    public class AddInUpdater
    {
        private readonly ITallerelHttpSession _session;
        private readonly object _lock = new object();
        // The thread that creates the updater (the add-in's UI thread) gets the results, as their handlers show notices.
        private readonly SynchronizationContext _uiContext = SynchronizationContext.Current;
        private volatile bool _isDownloadInProgress;

        public AddInUpdater(ITallerelHttpSession session)
        {
            _session = session;
        }

        public bool IsDownloadInProgress { get { return _isDownloadInProgress; } }

        public event EventHandler<AddInUpdateEventArgs> UpdateResult;

        /// <summary>
        /// Starts a check on a pool thread (unless one is running); the result arrives through <see cref="UpdateResult"/>
        /// on the thread that created the updater.
        /// </summary>
        public void DownloadUpdate()
        {
            lock (_lock)
            {
                if (_isDownloadInProgress) return;
                _isDownloadInProgress = true;
            }
            ThreadPool.QueueUserWorkItem(state => CheckAndDownload());
        }

        private void CheckAndDownload()
        {
            int status = AddInUpdateEventArgs.NoUpdateAvailable;
            try
            {
                var version = OutlookContext.Current.AddInInfo.AssemblyVersion;
                var answer = _session.Get("Booking.NET/OutlookService.mvc/CheckForNewVersion?version=" + version);
                // An empty answer means no update, as the DebugMode stub answers.
                var update = string.IsNullOrEmpty(answer) ? null : JObject.Parse(answer);
                if (update != null && (bool?)update["NewVersionAvailable"] == true)
                {
                    var url = new Uri(_session.SiteUri, (string)update["DownloadUrl"]);
                    var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Tallerel");
                    Directory.CreateDirectory(folder);
                    File.WriteAllBytes(Path.Combine(folder, Path.GetFileName(url.LocalPath)), _session.Download(url.ToString()));
                    status = AddInUpdateEventArgs.UpdateAvailable;
                }
            }
            catch (Exception ex)
            {
                Log.Error(OutlookAddInLogEvents.AddInUpdateCheckFailed, "Checking for an add-in update failed", ex);
                status = AddInUpdateEventArgs.CheckFailed;
            }
            finally
            {
                _isDownloadInProgress = false;
            }
            var args = new AddInUpdateEventArgs(status);
            if (_uiContext != null) _uiContext.Post(state => UpdateResult?.Invoke(this, args), null);
            else UpdateResult?.Invoke(this, args);
        }
    }
}
