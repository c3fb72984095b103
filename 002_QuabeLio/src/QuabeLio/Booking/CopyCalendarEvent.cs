using QuabeLio.Descriptors;

namespace QuabeLio.Booking
{
    /// <summary>An appointment pasted as a copy of Original.</summary>
    public class CopyCalendarEvent : CalendarEvent
    {
        public CopyCalendarEvent()
        {
            EventType = EventType.Copy;
        }

        public AppointmentDescriptor Original { get; set; }
    }
}
