namespace QuabeLio
{
    /// <summary>The appointment of the window the ribbon belongs to.</summary>
    public interface IAppointmentContext
    {
        OutlookAppointmentItem Appointment { get; }
    }

    public class AppointmentContext : IAppointmentContext
    {
        public AppointmentContext(OutlookAppointmentItem appointment) { Appointment = appointment; }
        public OutlookAppointmentItem Appointment { get; private set; }
    }
}
