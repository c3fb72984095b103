/*
 * Declares no members, so implementing it adds no obligations to a class.
 */
namespace QuabeLio
{
    public interface IOutlookAddIn
    {
    }
}
