/*
 * Hands one HealthMonitor to the service control manager, which then calls its start and stop
 * handlers.
 */
using System.ServiceProcess;

namespace LanmeNex
{
    internal static class Program
    {
        #region Main

        /// <summary>
        /// Main method.
        /// </summary>
        private static void Main()
        {
            ServiceBase.Run(new ServiceBase[] { new HealthMonitor() });
        }

        #endregion
    }
}
