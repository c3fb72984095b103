/*
 * Keeps an add-in enabled by repairing registry settings on each DoWork pass. Per-user add-in keys
 * get LoadBehavior forced to 3 for PROGID2007 only. Machine-wide add-in keys get the same for both
 * program ids, in every available registry view. Each user's resiliency keys for the listed
 * version numbers get the program id added to the do-not-disable list, and the first entry naming
 * it is removed from the startup and disabled lists. Registry access goes through ISystemRegistry
 * and messages through ILogger. Errors inside the per-user loops are logged and the pass moves on
 * to the next user.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using Microsoft.Win32;
using Tallerel.Sys;

namespace LanmeNex
{
    public class RegistryMonitor
    {
        private readonly ISystemRegistry _registry;
        private readonly ILogger _logger;

        /// <summary>
        /// Holds Registry32 always, plus Registry64 on a 64-bit OS, so machine and user keys are
        /// visited in both views where both exist.
        /// </summary>
        private static readonly RegistryView[] _availableRegistryViews;
        #region Constants
        protected const string ADDINS_KEY = @"Software\Microsoft\Office\Outlook\Addins\";
        private const string USER_LOGIN_NAME =
            @"Software\Microsoft\Windows\CurrentVersion\Explorer";

        private const string USER_LOGIN_NAME_KEY = @"Logon User Name";

        private const string PROGID2007 = @"WelreDor";
        private const string PROGID2013 = @"QuabeLio2013AddIn";
        private const string SERVICE = @"Tallerel HealthMonitor";
        private const string LOADBEHAVIOR_KEY = @"LoadBehavior";
        /// <summary>
        /// {0} takes one version string from DoWork, so "15.0" yields the path with 15.0 inserted
        /// before \Outlook\Resiliency\.
        /// </summary>
        private const string RESILIENCY_KEY = @"Software\Microsoft\Office\{0}\Outlook\Resiliency\";
        private const string DO_NOT_DISABLE_ADDIN_LIST_KEY = "DoNotDisableAddinList";
        private const string STARTUP_ITEMS_KEY = "StartupItems";
        private const string DISABLED_ITEMS_KEY = "DisabledItems";
        #endregion
        static RegistryMonitor()
        {
            var views = new List<RegistryView>
                {
                    RegistryView.Registry32
                };

            if (Environment.Is64BitOperatingSystem)
            {
                views.Add(RegistryView.Registry64);
            }

            _availableRegistryViews = views.ToArray();
        }

        /// <summary>
        /// Defaults to logging through the nested EventLogLogger.
        /// </summary>
        public RegistryMonitor(ISystemRegistry registry)
            : this(registry, new EventLogLogger())
        {
        }
        public RegistryMonitor(ISystemRegistry registry, ILogger logger)
        {
            // Both dependencies are checked here, so later calls never find a null field.
            if (registry == null)
            {
                throw new ArgumentNullException("registry");
            }

            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            _registry = registry;
            _logger = logger;
        }
        public void DoWork()
        {
            // Per-user LoadBehavior is fixed once through _registry.Users rather than per view,
            // and only for PROGID2007.
            SetLoadBehaviorForAllUsersInUsersRegistryHive(PROGID2007);

            // On a 64-bit OS this loop runs twice. A key visible in both views may be visited
            // twice, but a value that is already correct is left untouched.
            foreach (var view in _availableRegistryViews)
            {
                SetLoadBehaviorInLocalMachineRegistryHive(view, PROGID2007);
                SetLoadBehaviorInLocalMachineRegistryHive(view, PROGID2013);
                // Each program id has its own version list: PROGID2007 only under 14.0, PROGID2013
                // under 15.0 and 16.0.
                SetAddInResiliencyForAllUsersInUsersRegistryHive(view, PROGID2007, new [] { "14.0" });
                SetAddInResiliencyForAllUsersInUsersRegistryHive(view, PROGID2013, new [] { "15.0", "16.0" });
            }
        }
        private void SetLoadBehaviorForAllUsersInUsersRegistryHive(string progId)
        {
            try
            {
                // The outer try guards only the listing of the Users subkeys. The inner try keeps
                // one user's failure from stopping the rest.
                foreach (var subkeyName in _registry.Users.GetSubKeyNames())
                {
                    using (var subkey = _registry.Users.OpenSubKey(subkeyName))
                    {
                        if (subkey == null)
                        {
                            continue;
                        }

                        try
                        {
                            using (var pnAddInKey = subkey.OpenSubKey(ADDINS_KEY + progId, true))
                            {
                                // Only an existing value that isn't already 3 is rewritten; a
                                // missing key or value is left alone. The comparison is on
                                // ToString, so both a DWord 3 and a string "3" count as correct.
                                if (pnAddInKey != null
                                    && pnAddInKey.GetValue(LOADBEHAVIOR_KEY) != null
                                    && !string.Equals(pnAddInKey.GetValue(LOADBEHAVIOR_KEY).ToString(), "3"))
                                {
                                    // Falls back to the hive's subkey name when the logon user
                                    // name value is absent.
                                    var userName = subkeyName;

                                    using (var userLoginNameKey = subkey.OpenSubKey(USER_LOGIN_NAME))
                                    {
                                        if (userLoginNameKey != null && userLoginNameKey.GetValue(USER_LOGIN_NAME_KEY) != null)
                                        {
                                            userName = userLoginNameKey.GetValue(USER_LOGIN_NAME_KEY).ToString();
                                        }
                                    }

                                    pnAddInKey.SetValue(LOADBEHAVIOR_KEY, 3, RegistryValueKind.DWord);
                                    LogInfo(String.Format("Set {0} to 3 for {1} for user {2}", pnAddInKey.Name + ".LoadBehavior", progId, userName));
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            LogError(GetErrorMessage(e));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogError(GetErrorMessage(e));
            }
        }

        private void SetLoadBehaviorInLocalMachineRegistryHive(RegistryView view, string progId)
        {
            // There is no try here, so an exception from opening or writing the machine key
            // propagates out of DoWork and skips the rest of that pass.
            using (var localMachine = _registry.OpenBaseKey(RegistryHive.LocalMachine, view))
            {
                using (var pnAddInKey = localMachine.OpenSubKey(ADDINS_KEY + progId, true))
                {
                    if (pnAddInKey != null
                        && pnAddInKey.GetValue(LOADBEHAVIOR_KEY) != null
                        && !string.Equals(pnAddInKey.GetValue(LOADBEHAVIOR_KEY).ToString(), "3"))
                    {
                        pnAddInKey.SetValue(LOADBEHAVIOR_KEY, 3, RegistryValueKind.DWord);
                        LogInfo(String.Format("Set {0} to 3 for {1}", pnAddInKey.Name + ".LoadBehavior", progId));
                    }
                }
            }

        }
        private void SetAddInResiliencyForAllUsersInUsersRegistryHive(RegistryView view, string progId, IEnumerable<string> officeVersions)
        {
            using (var users = _registry.OpenBaseKey(RegistryHive.Users, view))
            {
                foreach (var userHiveName in users.GetSubKeyNames())
                {
                    using (var userHive = users.OpenSubKey(userHiveName))
                    {
                        try
                        {
                            foreach (var officeVersion in officeVersions)
                            {
                                // Opened writable so GetOrCreateDoNotDisableKey can create its
                                // subkey under it.
                                using (var resilienceKey = userHive.OpenSubKey(string.Format(RESILIENCY_KEY, officeVersion), true))
                                {
                                    // A version with no resiliency key is skipped; nothing is
                                    // created for it.
                                    if (resilienceKey == null)
                                    {
                                        continue;
                                    }

                                    using (var doNotDisableKey = GetOrCreateDoNotDisableKey(resilienceKey, progId))
                                    {
                                        // A missing value is added and any value other than 1 is
                                        // overwritten, so both paths end with a DWord 1 named
                                        // after the program id.
                                        if (doNotDisableKey.GetValue(progId) == null)
                                        {
                                            doNotDisableKey.SetValue(progId, 1, RegistryValueKind.DWord);
                                            LogInfo(String.Format("Set {0} to 1 for {1}.", doNotDisableKey.Name, progId));
                                        }
                                        else if (!string.Equals(doNotDisableKey.GetValue(progId).ToString(), "1"))
                                        {
                                            doNotDisableKey.SetValue(progId, 1, RegistryValueKind.DWord);
                                            LogInfo(String.Format("Value of {0} was incorrect. Setting to 1 for {1}.", doNotDisableKey.Name, progId));
                                        }
                                    }                                    

                                    using (var startupItemsKey = resilienceKey.OpenSubKey(STARTUP_ITEMS_KEY, true))
                                    {
                                        if (startupItemsKey != null)
                                        {
                                            foreach (var name in startupItemsKey.GetValueNames())
                                            {
                                                object val = startupItemsKey.GetValue(name);
                                                // Each entry is decoded as UTF-16 text and the
                                                // program id is matched case-insensitively, counting
                                                // only a position greater than 0.
                                                var entryText = Encoding.Unicode.GetString((byte[])val);
                                                if (!string.IsNullOrEmpty(entryText) && entryText.IndexOf(progId, StringComparison.OrdinalIgnoreCase) > 0)
                                                {
                                                    startupItemsKey.DeleteValue(name);
                                                    LogInfo(String.Format("Removed {0} from {1}", progId, startupItemsKey.Name));
                                                    // At most one matching value is removed per pass.
                                                    // Any further match is handled on a later timer
                                                    // tick.
                                                    break;
                                                }
                                            }
                                        }
                                    }                                    

                                    using (var disabledItemsKey = resilienceKey.OpenSubKey(DISABLED_ITEMS_KEY, true))
                                    {
                                        if (disabledItemsKey != null)
                                        {
                                            foreach (var name in disabledItemsKey.GetValueNames())
                                            {
                                                object val = disabledItemsKey.GetValue(name);
                                                var entryText = Encoding.Unicode.GetString((byte[])val);
                                                if (!string.IsNullOrEmpty(entryText) && entryText.IndexOf(progId, StringComparison.OrdinalIgnoreCase) > 0)
                                                {
                                                    disabledItemsKey.DeleteValue(name);
                                                    LogInfo(String.Format("Removed {0} from {1}", progId, disabledItemsKey.Name));
                                                    // Same removal rule as the startup list, applied to
                                                    // the disabled list.
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            LogError(GetErrorMessage(e));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns a writable DoNotDisableAddinList key, creating it when absent; the caller
        /// disposes it. After CreateSubKey the key is reopened for writing, so both paths hand back
        /// a handle opened the same way.
        /// </summary>
        private IRegistryKey GetOrCreateDoNotDisableKey(IRegistryKey resililencyKey, string progId)
        {
            var key = resililencyKey.OpenSubKey(DO_NOT_DISABLE_ADDIN_LIST_KEY, true);
            if (key == null)
            {
                resililencyKey.CreateSubKey(DO_NOT_DISABLE_ADDIN_LIST_KEY);
                key = resililencyKey.OpenSubKey(DO_NOT_DISABLE_ADDIN_LIST_KEY, true);
                LogInfo(String.Format("Created {0} for {1}", key.Name, progId));
            }

            return key;
        }

        /// <summary>
        /// The full ToString keeps the exception type, message and stack trace in the log entry.
        /// </summary>
        private string GetErrorMessage(Exception e)
        {
            return e.ToString();
        }

        private void LogError(string message)
        {
            _logger.LogError(message);
        }
        private void LogInfo(string message)
        {
            _logger.LogInfo(message);
        }

        #region Nested type: EventLogLogger
        /// <summary>
        /// Writes entries under the SERVICE source name. Each write swallows its own failure, so
        /// logging never throws back into the monitor.
        /// </summary>
        private class EventLogLogger : ILogger
        {
            #region ILogger Members

            public void LogError(string message)
            {
                try
                {
                    // this could fail if the process doesn't have permission to log.
                    EventLog.WriteEntry(SERVICE, message, EventLogEntryType.Error);
                }
                catch { }
            }

            public void LogInfo(string message)
            {
                try
                {
                    // this could fail if the process doesn't have permission to log.
                    EventLog.WriteEntry(SERVICE, message, EventLogEntryType.Information);
                }
                catch { }
            }

            #endregion
        }
        #endregion
    }

}
