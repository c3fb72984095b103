/*
 * Reports whether an Exchange connection mode works from a local cached copy: either cached
 * offline or disconnected, or any value from 500 through 700.
 */
using Microsoft.Office.Interop.Outlook;

namespace QuabeLio
{
    public static class ExchangeConnectionModeExtensions
    {
        public static bool IsCachedMode(this OlExchangeConnectionMode mode)
        {
            // 500, 600 and 700 are olCachedConnectedHeaders, -Drizzle and -Full.
            return mode == OlExchangeConnectionMode.olCachedOffline || mode == OlExchangeConnectionMode.olCachedDisconnected
                || (int)mode >= 500 && (int)mode <= 700;
        }
    }
}
