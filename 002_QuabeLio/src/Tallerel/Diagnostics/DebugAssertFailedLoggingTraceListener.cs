/*
 * Enable turns off the assertion dialog of each default listener and adds a listener that ignores
 * ordinary trace output; its Fail logs the message, its detail and a stack trace as an error. A
 * repeated call returns early once such a listener is present, and the lock on the shared
 * collection stops concurrent calls from adding two.
 */
using System.Diagnostics;
using System.Linq;

namespace Tallerel.Diagnostics
{
    /// <summary>
    /// Makes a failed Debug.Assert write an error to the log instead of showing the assertion dialog inside Outlook.
    /// </summary>
    public static class DebugAssertFailedLoggingTraceListener
    {
        public static void Enable()
        {
            lock (Trace.Listeners)
            {
                if (Trace.Listeners.OfType<Listener>().Any())
                    return;
                foreach (var listener in Trace.Listeners.OfType<DefaultTraceListener>())
                    listener.AssertUiEnabled = false;
                Trace.Listeners.Add(new Listener());
            }
        }

        private class Listener : TraceListener
        {
            public override void Write(string message) { }
            public override void WriteLine(string message) { }

            public override void Fail(string message, string detailMessage)
            {
                Log.Error(OutlookAddInLogEvents.DebugAssertFailed, "Debug.Assert failed: " + message, new { Detail = detailMessage, StackTrace = new StackTrace(true).ToString() });
            }
        }
    }
}
