namespace QuabeLio.Services
{
    /// <summary>Log events of the appointment ribbon.</summary>
    public enum RibbonLogEvents
    {
        MenuNotFilled,
        ScenarioNotDetermined,
        MeetingNotChecked,
        BookingFailed,
        AppointmentNotProcessed,
    }
}
