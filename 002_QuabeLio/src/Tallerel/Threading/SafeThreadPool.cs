using System;
using System.Threading;

namespace Tallerel.Threading
{
    public static class SafeThreadPool
    {
        /// <summary>Runs the action on a pool thread; an exception it throws is logged instead of ending the process.</summary>
        public static void Execute(Action action)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Log.Error(OutlookAddInLogEvents.BackgroundTaskFailed, "A background task failed", e);
                }
            });
        }
    }
}
