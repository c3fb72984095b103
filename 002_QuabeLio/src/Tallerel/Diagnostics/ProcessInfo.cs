using System;
using System.Security.Principal;

namespace Tallerel.Diagnostics
{
    public static class ProcessInfo
    {
        /// <summary>Whether the process runs with administrator rights (root where there is no Windows security).</summary>
        public static bool IsElevated
        {
            get
            {
                if (Environment.OSVersion.Platform == PlatformID.Unix)
                    return Environment.UserName == "root";
                return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
            }
        }
    }
}
