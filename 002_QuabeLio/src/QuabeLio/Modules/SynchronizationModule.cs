/*
 * Sends the user's future calendar appointments to the server as one synchronization request after
 * the user confirms. A click asks for confirmation, then a cancellable ProcessingDialog runs
 * SynchronizeCalendar, which gathers descriptors from the default calendar folder and posts them
 * through HttpSession.Synchronize. Appointments whose descriptor can't be built are sent as ids to
 * ignore when their id is known. The menu item's visibility and enabled state are recomputed on
 * connectivity, suspension and module-suspension events.
 */
using System;
using System.Windows.Forms;
using QuabeLio.Booking;
using QuabeLio.Descriptors;
using QuabeLio.Localization;
using QuabeLio.Net;
using QuabeLio.UI;
using Microsoft.Office.Interop.Outlook;
using System.Linq;
using Exception = System.Exception;
using System.Collections.Generic;
using Tallerel;

namespace QuabeLio.Modules
{
    [InitializationOrder(-10000)]
    public class SynchronizationModule : TallerelAddInModule<ThisAddIn>
    {
        /// <summary>
        /// Holds one of three outcomes: a descriptor with its id, a failure with only the id, or a
        /// failure with neither when even the id could not be read.
        /// </summary>
        private class AppointmentDescriptorCreationResult
        {
            public AppointmentId AppointmentId { get; set; }

            public AppointmentDescriptor Descriptor { get; set; }

            /// <summary>
            /// Success depends on the descriptor alone, so a result that has only an AppointmentId
            /// counts as failed.
            /// </summary>
            public bool CreationSucceeded
            {
                get { return Descriptor != null; }
            }

            public static AppointmentDescriptorCreationResult Success(AppointmentDescriptor descriptor)
            {
                if (descriptor == null)
                    throw new ArgumentNullException("descriptor");

                return new AppointmentDescriptorCreationResult
                    {
                        AppointmentId = descriptor.Id, 
                        Descriptor = descriptor
                    };
            }
        }

        public SynchronizationModule(ITallerelHttpSession session) : base(session) { }

        protected override InitializationResult DoInitialization()
        {
            Menu.SynchronizeMenuItem.Click += SynchronizeMenuItemClick;
            return InitializationResult.OK;
        }

        protected override void OnConnectivityChanged()
        {
            UpdateButtonStates();
        }

        protected override void OnAddInSuspended(Booking.AddInSuspension suspension)
        {
            UpdateButtonStates();
        }

        protected override void OnModuleSuspended()
        {
            UpdateButtonStates();
        }

        private void UpdateButtonStates()
        {
            // The item shows once connected but can be clicked only when authenticated. A
            // suspended add-in or a disabled module hides and disables it in either case.
            Menu.SynchronizeMenuItem.Visible = !IsAddInSuspended && !IsModuleDisabled && Connectivity.IsConnected;
            Menu.SynchronizeMenuItem.Enabled = !IsAddInSuspended && !IsModuleDisabled && Connectivity.IsAuthenticated;
        }

        private void SynchronizeMenuItemClick(object sender, EventArgs e)
        {
            var warningMessage = Messages.SynchronizationWarningMessage.Localize(Environment.NewLine);
            // Button2 makes Cancel the default, so pressing Enter does not start a sync.
            var userDecision = MessageBox.Show(warningMessage, Labels.Synchronization.Localize(), MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

            if (userDecision == DialogResult.Cancel)
                return;

            using (var processingDialog = new ProcessingDialog(SynchronizeCalendar)
                {
                    Cancellable = true,
                    Icon = Images.TallerelIcon,
                    Text = Labels.ProcessingHeader.Localize(),
                    StatusMessage = Messages.Synchronizing.Localize(),
                })
                processingDialog.ShowDialog(Context.OutlookWindow);
        }

        private void SynchronizeCalendar(ProcessingDialog dialog)
        {
            System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
            // GetAllAppointments returns an empty list when cancelled, so a cancelled run sends
            // nothing.
            List<AppointmentDescriptorCreationResult> appointments = GetAllAppointments(dialog).ToList();

            // Nothing is sent when no item qualifies, for example when every future item is a
            // meeting invitation, but the elapsed time is still logged.
            if (appointments.Count > 0)
            {
                var syncRequest = CreateSyncRequestDtoFor(appointments);
                dialog.StatusMessage = Messages.SyncStatusStart.Localize();
                HttpSession.Synchronize(syncRequest);
                dialog.StatusMessage = Messages.SyncStatusEnd.Localize();
            }

            watch.Stop();
            Log.Info(OutlookServiceLogEvents.SynchronizedCalendar, "Synchronized calendar", new { ElapsedMs = watch.ElapsedMilliseconds });
        }

        private IEnumerable<AppointmentDescriptorCreationResult> GetAllAppointments(ProcessingDialog dialog)
        {
            using (var nameSpace = ComProxy.For<NameSpace>(AddIn.Application.ActiveExplorer().Session))
            {
                var calendar = nameSpace.Proxy.GetDefaultFolder(OlDefaultFolders.olFolderCalendar);
                var appointments = new List<AppointmentDescriptorCreationResult>();
                var analyzedLabel = Labels.Analyzed.Localize();
                var index = 0;
                // Restrict narrows the items to those matching the filter from
                // RestrictToOnlyFutureMeetingsFilter, and entries that are not appointments are
                // skipped below.
                foreach (var calendarItem in calendar.Items.Restrict(RestrictToOnlyFutureMeetingsFilter()))
                {
                    // Cancellation is checked once per item, so it takes effect at the next item
                    // and discards everything collected so far.
                    if (dialog.HasBeenCancelled)
                        return Enumerable.Empty<AppointmentDescriptorCreationResult>();

                    var item = calendarItem as AppointmentItem;
                    if (item != null)
                    {
                        var result = CreateDescriptor(item);
                        if (result.CreationSucceeded)
                        {
                            var descriptor = result.Descriptor;
                            dialog.StatusMessage = string.Format("{0} #{1}\n{2}[{3}] ... ", analyzedLabel, index, descriptor.Subject,
                                                      descriptor.Period.ToTimeString());
                            // Meeting invitations are left out of the request entirely: they are
                            // neither sent nor ignored.
                            if (!descriptor.IsMeetingInvitation)
                                appointments.Add(result);
                        }
                        else if (result.AppointmentId != null)
                        {
                            // A failed item with a known id is kept so that its id goes into
                            // IgnoreIds, while failures without an id are dropped.
                            appointments.Add(result);
                        }

                        // The counter shown in the status counts every appointment examined,
                        // failed ones included, and starts from 0.
                        index++;

                        // Processes pending window messages so the dialog can repaint and register
                        // a cancel request between items.
                        System.Windows.Forms.Application.DoEvents();
                    }
                }

                return appointments;
            }
        }

        private static string RestrictToOnlyFutureMeetingsFilter()
        {
            var dateToday = DateTime.Now;
            // Only the date part of DateTime.Now is used, so appointments that started earlier
            // today still match.
            var filter = "[Start] >= '" + dateToday.ToShortDateString() + "'";
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // ToShortDateString formats with the current culture, so the culture name is logged
            // with the filter text.
            Log.Info(OutlookServiceLogEvents.ResolveFilterForOutlookSync, "resolved filter for outlook sync", new
                {
                    Filter = filter,
                    Culture = culture.Name,
                });
            return filter;
        }

        private AppointmentDescriptorCreationResult CreateDescriptor(AppointmentItem appointment)
        {
            AppointmentId id = null;
            try
            {
                // The id is read before the descriptor is built, so a later failure still returns
                // it. If reading the id throws, id stays null.
                id = new AppointmentId {GlobalAppointmentId = appointment.GlobalAppointmentID};
                // Success throws on a null descriptor, and the catch below turns that into a
                // failed result carrying the id.
                return AppointmentDescriptorCreationResult.Success(CreateFullDescriptor(appointment));
            }
            catch (Exception e)
            {
                if (id != null)
                    Log.Error(UncategorizedLogEvents.Uncategorized_745, "Error occured while creating descriptor for appointment with id: " + id.GlobalAppointmentId, e);
                else
                    Log.Error(UncategorizedLogEvents.Uncategorized_746, "Error occurred while creating descriptor for appointment.", e);

                return new AppointmentDescriptorCreationResult {AppointmentId = id};
            }
        }

        private AppointmentDescriptor CreateFullDescriptor(AppointmentItem appointment)
        {
            using (var item = new VersionSpecificOutlookAppointmentItem(appointment, Context, false))
            {
                try
                {
                    // The using block disposes the wrapper whether this returns or throws.
                    return item.ToFullDescriptor();
                }
                catch (Exception e)
                {
                    Log.Error(UncategorizedLogEvents.Uncategorized_747, "An error occurred while creating full synchronization description for: " + GetFriendlyDescription(appointment), e);
                    // Rethrown so that CreateDescriptor turns it into a failed result; this log
                    // adds the subject and times where they can be read.
                    throw;
                }
            }
        }

        private string GetFriendlyDescription(AppointmentItem appointment)
        {
            try
            {
                return string.Format("Native Appointment [\"{0}\", {1}]", appointment.Subject, new DateTimeRange(appointment.Start, appointment.End));
            }
            catch (Exception e)
            {
                // Falls back to the exception text so that logging the original error does not
                // itself fail on a broken appointment.
                return "Errored appointment: " + e.Message + e.StackTrace;
            }
        }

        private CalendarSyncRequest CreateSyncRequestDtoFor(List<AppointmentDescriptorCreationResult> appointments)
        {
            return new CalendarSyncRequest
                {
                    OwnerDistinguisedName = Context.CurrentProfile.UserDistinguishedName,
                    Appointments = appointments.Where(x => x.CreationSucceeded).Select(x => x.Descriptor).OrderBy(descriptor=>descriptor.Period.Start).ToArray(),
                    IgnoreIds = appointments.Where(x => !x.CreationSucceeded && x.AppointmentId != null).Select(x => x.AppointmentId).ToArray()
                };
        }
    }
}
