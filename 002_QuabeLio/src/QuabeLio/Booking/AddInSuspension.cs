/*
 * Holds the reason text of a suspension; Connectivity builds one when the Connect answer says
 * Suspended.
 */
namespace QuabeLio.Booking
{
    public class AddInSuspension
    {
        public AddInSuspension(string suspensionReason) { SuspensionReason = suspensionReason; }

        public string SuspensionReason { get; private set; }
    }
}
