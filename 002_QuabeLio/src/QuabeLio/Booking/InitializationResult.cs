/*
 * The result of initialising the add-in; OK is its only value.
 */
namespace QuabeLio.Booking
{
    public enum InitializationResult
    {
        OK,
    }
}
