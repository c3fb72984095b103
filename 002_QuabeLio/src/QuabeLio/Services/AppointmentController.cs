/*
 * Keeps one appointment window's ribbon controls in step with the booking server. Start hooks the
 * button, menu, availability and item events, seeds the descriptor cache and calls Refresh.
 * Refresh asks the scenario strategy whether a meeting exists and compares that meeting with the
 * Outlook item to decide whether the message button shows. Both booking paths and the message
 * button end by copying the meeting's location, period and Exchange resources onto the item. Saves
 * are sent to the processor, but only while the server is available.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Office.Interop.Outlook;
using QuabeLio.Booking;
using QuabeLio.Localization;
using QuabeLio.Net;
using QuabeLio.UI;
using QuabeLio.Web;
using Tallerel;
using Tallerel.Interchange;
using Tallerel.Processing;
using Exception = System.Exception;

namespace QuabeLio.Services
{
    /// <summary>
    /// Drives the add-in's controls in one appointment window: add or edit bookings as the server's meeting for the
    /// appointment says, the quick-booking menus, the message button while the meeting and the appointment disagree,
    /// and the appointment's saves, which go to the server through the processor.
    /// </summary>
    public class AppointmentController
    {
        readonly IProcessor _processor;
        readonly OutlookAppointmentItem _appointmentItem;
        readonly AppointmentScenarioStrategy _scenarioStrategy;
        readonly AddInAppointmentUI _ui;
        readonly IQuickBookingRenderer _quickBookingRenderer;
        readonly IApplicationService _applicationService;
        /// <summary>
        /// Holds the last descriptor sent; it is replaced on start and again on each save.
        /// </summary>
        readonly AppointmentDescriptorCache _descriptorCache;
        /// <summary>
        /// Used only to gather the Exchange-backed resources when comparing or syncing attendees.
        /// </summary>
        readonly ResourceService _resourceService;
        // the ribbon loads on Outlook's UI thread; connectivity changes arrive on others
        readonly SynchronizationContext _uiContext = SynchronizationContext.Current;

        public AppointmentController(IProcessor processor, OutlookAppointmentItem appointmentItem, IOutlookContext outlookContext, AppointmentScenarioStrategy scenarioStrategy, AddInAppointmentUI ui, IQuickBookingRenderer quickBookingRenderer, IApplicationService applicationService, ITallerelHttpSession httpSession, AppointmentDescriptorCache descriptorCache, ResourceService resourceService)
        {
            _processor = processor;
            _appointmentItem = appointmentItem;
            _scenarioStrategy = scenarioStrategy;
            _ui = ui;
            _quickBookingRenderer = quickBookingRenderer;
            _applicationService = applicationService;
            _descriptorCache = descriptorCache;
            _resourceService = resourceService;
        }

        public void Start()
        {
            _ui.AddBookings.Click += Bookings_Click;
            _ui.EditBookings.Click += Bookings_Click;
            _ui.Message.Click += Message_Click;
            _quickBookingRenderer.ResourceChosen += QuickBookingRenderer_ResourceChosen;
            _applicationService.AvailabilityChanged += ApplicationService_AvailabilityChanged;
            _appointmentItem.AddedToCalendar += Appointment_Saved;
            _appointmentItem.ChangedInCalendar += Appointment_Saved;
            _appointmentItem.Closed += Appointment_Closed;
            // the cache starts from the appointment as opened: changes made outside this window did not pass it
            try { _descriptorCache.Replace(_appointmentItem.ToFullDescriptor()); }
            catch (Exception ex) { Log.Error(RibbonLogEvents.AppointmentNotProcessed, "The opened appointment could not be described", ex); }
            // Refresh runs after the handlers are attached, so the first state shown already
            // reflects the server.
            Refresh();
        }

        /// <summary>Shows the controls for what the server holds now; without the server they stay disabled.</summary>
        void Refresh()
        {
            var available = _applicationService.IsAvailable;
            var inSync = true;
            if (available)
            {
                try
                {
                    // Update must run first because it sets HasMeeting. Meeting info is fetched
                    // only when an id exists; otherwise the meeting is null and counts as in sync.
                    var meeting = _scenarioStrategy.Update() ? _applicationService.GetMeetingInfoByAppointmentId(_appointmentItem.GlobalAppointmentID) : null;
                    inSync = IsInSync(meeting);
                }
                catch (Exception ex)
                {
                    Log.Error(RibbonLogEvents.ScenarioNotDetermined, "Could not ask the server about the appointment's meeting", ex);
                    // On failure the controls are disabled, and HasMeeting keeps whatever the last
                    // successful Update set.
                    available = false;
                }
            }
            _ui.ShowBookings(_scenarioStrategy.HasMeeting, available);
            _ui.ShowQuickBooking(_quickBookingRenderer.ShowsMenus, available);
            _ui.Message.Visible = !inSync;
        }

        bool IsInSync(MeetingDescription meeting)
        {
            // Invitations and cancelled appointments never show the message button.
            if (meeting == null || _appointmentItem.IsInvitation || _appointmentItem.IsCancelled) return true;
            var item = (AppointmentItem)_appointmentItem.Item;
            // A null server location is not compared, and a null item location counts as "".
            return SamePeriod(meeting, item)
                && (meeting.Location == null || meeting.Location == (item.Location ?? ""))
                && Synchronizer.IsInSyncWithMeetingDescription(_appointmentItem, meeting, ExchangeResources(meeting));
        }

        /// <summary>Brings location, period and Exchange resource attendees of the appointment into line with the meeting.</summary>
        void UpdateAppointment(MeetingDescription meeting)
        {
            var item = (AppointmentItem)_appointmentItem.Item;
            if (meeting.Location != null && meeting.Location != item.Location) item.Location = meeting.Location;
            // Both ends are rewritten whenever either differs.
            if (!SamePeriod(meeting, item))
            {
                item.Start = Local(meeting.MeetingPeriod.Start);
                item.End = Local(meeting.MeetingPeriod.End);
            }
            Synchronizer.SyncAppointmentWithMeetingDescription(_appointmentItem, meeting, ExchangeResources(meeting));
        }

        static IExchangeResourceSynchronizer Synchronizer { get { return Globals.ThisAddIn.Resolve<IExchangeResourceSynchronizer>(); } }

        /// <summary>The server's resources that have an Exchange mailbox, the meeting's booked ones included.</summary>
        IList<ResourceDescription> ExchangeResources(MeetingDescription meeting)
        {
            // DistinctBy keeps the first record per Id, so a freshly loaded resource wins over the
            // same one taken from the meeting's bookings.
            return _resourceService.LoadResources()
                .Concat(meeting.BookingInfo.Where(b => b.Resource != null).Select(b => b.Resource))
                .Where(r => r.IsExchangeResource)
                .DistinctBy(r => r.Id)
                .ToList();
        }

        static bool SamePeriod(MeetingDescription meeting, AppointmentItem item)
        {
            // The null check short-circuits, because || binds looser than &&. A meeting with no
            // period always matches.
            return meeting.MeetingPeriod == null || Local(meeting.MeetingPeriod.Start) == Local(item.Start) && Local(meeting.MeetingPeriod.End) == Local(item.End);
        }

        /// <summary>
        /// Only UTC values are converted; Local and Unspecified pass unchanged. For example, 09:00
        /// UTC on a UTC+1 machine becomes 10:00.
        /// </summary>
        static DateTime Local(DateTime time) { return time.Kind == DateTimeKind.Utc ? time.ToLocalTime() : time; }

        void Complete(MeetingDescription meeting)
        {
            // The item is updated before Refresh, so the sync check compares against the new
            // values.
            UpdateAppointment(meeting);
            Refresh();
        }

        void Bookings_Click(object sender, EventArgs e)
        {
            try
            {
                var scenario = _scenarioStrategy.CreateBrowserScenario(_appointmentItem.ToFullDescriptor(true));
                scenario.Completed = completionData => Complete(AppointmentScenarioStrategy.ParseCompletionData(completionData));
                BrowserDialog.Show(scenario);
            }
            catch (Exception ex)
            {
                Log.Error(RibbonLogEvents.BookingFailed, "The booking workflow failed", ex);
                // Any failure here, parsing included, is reported to the user as a connection
                // failure.
                Notifier.Error(Messages.CouldNotConnectToServer.Localize());
            }
        }

        void QuickBookingRenderer_ResourceChosen(object sender, ResourceChosenEventArgs e)
        {
            try
            {
                var meeting = _scenarioStrategy.QuickBook(_appointmentItem.ToFullDescriptor(true), e.Resource);
                // Null means the workflow page carried no completion data.
                if (meeting == null)
                {
                    Log.Warn(RibbonLogEvents.BookingFailed, "The server did not book the resource", new { e.Resource.Id, e.Resource.Name });
                    Notifier.Error(Messages.CouldNotBookResource.Localize(e.Resource.Name));
                    return;
                }
                Complete(meeting);
            }
            catch (Exception ex)
            {
                Log.Error(RibbonLogEvents.BookingFailed, "Quick booking failed", new { e.Resource.Id, e.Resource.Name }, ex);
                Notifier.Error(Messages.CouldNotConnectToServer.Localize());
            }
        }

        void Message_Click(object sender, EventArgs e)
        {
            try
            {
                var meeting = _applicationService.GetMeetingInfoByAppointmentId(_appointmentItem.GlobalAppointmentID);
                // A missing meeting skips the update, but Refresh still runs so the button state
                // is recomputed.
                if (meeting != null) UpdateAppointment(meeting);
                Refresh();
            }
            catch (Exception ex)
            {
                Log.Error(RibbonLogEvents.MeetingNotChecked, "Could not bring the appointment into line with its meeting", ex);
                Notifier.Error(Messages.CouldNotConnectToServer.Localize());
            }
        }

        void ApplicationService_AvailabilityChanged(object sender, EventArgs e)
        {
            // Refresh touches ribbon controls, so it is posted to the captured UI context. If no
            // context was captured, it runs on the raising thread.
            if (_uiContext == null) Refresh();
            else _uiContext.Post(state => Refresh(), null);
        }

        void Appointment_Saved(object sender, EventArgs e)
        {
            try
            {
                // The checks short-circuit, so the descriptor is built and the cache replaced only
                // when the server is available and the user may modify the item. Processing runs
                // only if Replace returns true.
                if (_applicationService.IsAvailable && _appointmentItem.HasModifyPermission && _descriptorCache.Replace(_appointmentItem.ToFullDescriptor()))
                    _processor.Process();
            }
            catch (Exception ex)
            {
                // Save failures are only logged; the user is not notified.
                Log.Error(RibbonLogEvents.AppointmentNotProcessed, "The saved appointment could not be sent to the server", ex);
            }
        }

        void Appointment_Closed(object sender, EventArgs e)
        {
            // After close, this controller no longer reacts to availability changes or
            // quick-booking choices. The button and item handlers stay attached.
            _applicationService.AvailabilityChanged -= ApplicationService_AvailabilityChanged;
            _quickBookingRenderer.ResourceChosen -= QuickBookingRenderer_ResourceChosen;
        }
    }
}
