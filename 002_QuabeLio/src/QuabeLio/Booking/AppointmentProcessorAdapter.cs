using Tallerel.Processing;

namespace QuabeLio.Booking
{
    /// <summary>
    /// Sends the saved state of an appointment open in a window to the server through the event queue (the calendar
    /// monitor leaves open appointments to it): "Added" for its first save when it was new, "Modified" after that.
    /// </summary>
    public class AppointmentProcessorAdapter : IProcessor
    {
        readonly OutlookAppointmentItem _appointmentItem;
        readonly TallerelCalendarEventQueue _eventQueue;
        bool _isNew;

        public AppointmentProcessorAdapter(OutlookAppointmentItem appointmentItem, TallerelCalendarEventQueue eventQueue)
        {
            _appointmentItem = appointmentItem;
            _eventQueue = eventQueue;
            _isNew = string.IsNullOrEmpty(appointmentItem.EntryID);
        }

        public void Process()
        {
            if (_eventQueue == null) return; // calendar monitoring is not running
            _eventQueue.Enqueue(new CalendarEvent
            {
                EventType = _isNew ? EventType.Added : EventType.Modified,
                AppointmentDescriptor = _appointmentItem.ToFullDescriptor(),
                Originator = GetType().Name,
                GeneratedByCurrentUser = true
            });
            _isNew = false;
        }
    }
}
