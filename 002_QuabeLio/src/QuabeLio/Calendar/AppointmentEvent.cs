/*
 * Plain holders that pair an appointment with whether the current user generated it, and an
 * original appointment with its copy.
 */
using QuabeLio.Descriptors;

namespace QuabeLio.Calendar
{
    public class AppointmentEvent
    {
        public AppointmentDescriptor Appointment { get; set; }
        public bool WasGeneratedByCurrentUser { get; set; }
    }

    public class AppointmentCopy
    {
        public AppointmentDescriptor Original { get; set; }

        public AppointmentDescriptor Copy { get; set; }
    }
}
