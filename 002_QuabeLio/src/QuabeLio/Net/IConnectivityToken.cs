using QuabeLio.Booking;

namespace QuabeLio.Net
{
    public interface IConnectivityToken
    {
        /// <summary>Null when the server does not suspend the add-in.</summary>
        AddInSuspension GetAddInSuspension();
        bool IsModuleDisabled(string moduleName);
    }
}
