/*
 * Gives an appointment wrapper a new MapiHelper for reading its MAPI properties.
 */
namespace QuabeLio.Mapi
{
    public static class MapiHelperExtensions
    {
        public static MapiHelper GetMapiHelper(this OutlookAppointmentItem item)
        {
            return new MapiHelper();
        }
    }
}
