/*
 * The kinds of calendar change that a CalendarEvent reports to the booking server.
 */
namespace QuabeLio.Booking
{
    public enum EventType
    {
        Added,
        Modified,
        Deleted,
        Copy,
    }
}
