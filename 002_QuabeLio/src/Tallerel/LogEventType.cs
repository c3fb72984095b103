namespace Tallerel
{
    /// <summary>
    /// Common type for a value of any of the log-event enums (cast to it); the log writes the original name.
    /// </summary>
    public enum LogEventType
    {
    }
}
