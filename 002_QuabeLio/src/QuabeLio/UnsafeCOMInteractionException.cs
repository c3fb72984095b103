using System;

namespace QuabeLio
{
    /// <summary>Thrown instead of touching a COM object that is no longer safe to use (e.g. released).</summary>
    public class UnsafeCOMInteractionException : Exception
    {
        public UnsafeCOMInteractionException(string message) : base(message) { }
    }
}
