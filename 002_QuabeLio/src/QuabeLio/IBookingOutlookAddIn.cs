/*
 * An empty marker interface that declares no members for implementers to provide.
 */
namespace QuabeLio
{
    public interface IBookingOutlookAddIn
    {
    }
}
