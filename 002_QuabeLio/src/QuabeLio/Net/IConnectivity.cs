/*
 * Declares the connection to the booking server as the modules see it: connecting and
 * authenticating and their results, the configuration and token the server gives, and the names of
 * the auth cookies.
 */
using System;
using Tallerel.Interchange;

namespace QuabeLio.Net
{
    public interface IConnectivity
    {
        /// <summary>Raised after every Connect() and Authenticate(), whether it succeeded or not.</summary>
        event EventHandler ConnectivityChanged;
        void Authenticate();
        AuthenticationMode AuthenticationMode { get; }
        bool Connect();
        bool IsAuthenticated { get; }
        bool IsConnected { get; }
        string OutlookAuthCookieName { get; }
        ServerDefinedConfiguration ServerDefinedConfiguration { get; }
        IConnectivityToken Token { get; }
        string WebAuthCookieName { get; }
    }
}
