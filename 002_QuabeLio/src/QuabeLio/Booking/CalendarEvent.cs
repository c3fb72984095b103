using QuabeLio.Descriptors;

namespace QuabeLio.Booking
{
    /// <summary>A change in the calendar for the booking server; GeneratedByCurrentUser says whether it is the profile user's to send.</summary>
    public class CalendarEvent
    {
        public AppointmentDescriptor AppointmentDescriptor { get; set; }
        public EventType EventType { get; set; }
        public bool GeneratedByCurrentUser { get; set; }
        public string Originator { get; set; }
    }
}
