/*
 * Registers the health monitor as an automatically started service under the local system account,
 * then starts it. Install first checks whether a service answering to the display name already
 * exists. If it does, Install logs that, starts it and skips the base install. Otherwise the base
 * install runs and OnAfterInstall starts the new service. StartService and StopService follow one
 * pattern: return early if the service is already in the target state, send the command, wait up
 * to three timeouts in a row, and log any failure to the event log instead of throwing.
 */
using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.ServiceProcess;

namespace LanmeNex
{
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        /// <summary>
        /// Set only by SetServiceExists and read by Install right afterwards, so it reflects the
        /// service state at the start of that Install call.
        /// </summary>
        private bool serviceExists;

        /// <summary>
        /// Matches the installer's DisplayName rather than its ServiceName. ServiceController
        /// accepts either, so every lookup in this class resolves the service by display name.
        /// </summary>
        private const string _serviceName = "Tallerel HealthMonitor";

        private IContainer components;
        private ServiceProcessInstaller PNHMProcessInstaller;
        private ServiceInstaller PNHMServiceInstaller;

        #region Constructor

        public ProjectInstaller()
        {
            InitializeComponent();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Windows service install code. If the service is already installed, it is only started.
        /// </summary>
        /// <param name="stateSaver"></param>
        public override void Install(System.Collections.IDictionary stateSaver)
        {
            SetServiceExists();

            if (serviceExists)
            {
                EventLog.WriteEntry(_serviceName, "Service already installed", EventLogEntryType.Information);
                // Returning before base.Install avoids registering the same service a second time.
                // The 3000 ms timeout allows up to three 3-second waits.
                StartService(3000);
                return;
            }
            base.Install(stateSaver);
        }
 
        protected override void OnAfterInstall(System.Collections.IDictionary savedState)
        {
            StartService(3000);
            base.OnAfterInstall(savedState);           
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Check if service exists already. If new install, set to false.
        /// </summary>
        private void SetServiceExists()
        {
            ServiceController service = new ServiceController(_serviceName);
            
            try
            {
                // Reading DisplayName makes ServiceController query the service control manager,
                // which throws when no such service exists. The value itself is discarded.
                _ = service.DisplayName;

                serviceExists = true;
            }
            catch (Exception)
            {
                serviceExists = false;
            }
            finally
            {
                service.Dispose();
            }
        }
        #endregion

        /// <summary>
        /// Start the windows service
        /// </summary>
        /// <param name="timeoutMilliseconds">Time (in milliseconds) to wait for service to start</param>
        public static void StartService(int timeoutMilliseconds)
        {
            ServiceController service = new ServiceController(_serviceName);
             
            try
            {
                TimeSpan timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds);

                if (service.Status == ServiceControllerStatus.Running)
                {
                    return;
                }

                service.Start();

                int iretries = 0;
                // The loop waits at most three times. With 3000 ms that is about 9 seconds in all
                // before it gives up.
                while (service.Status != ServiceControllerStatus.Running && iretries < 3)
                {
                    iretries++;
                    // WaitForStatus throws System.ServiceProcess.TimeoutException when the time
                    // runs out. Only the last try's timeout reaches the catch below and is logged.
                    try { service.WaitForStatus(ServiceControllerStatus.Running, timeout); }
                    catch (System.ServiceProcess.TimeoutException) when (iretries < 3) { }
                }
            }
            catch (Exception ex)
            {
                // Failures, including the timeout of the third wait, are logged rather than
                // rethrown, so installing never fails because the service was slow to start.
                EventLog.WriteEntry(_serviceName, ex.ToString(), EventLogEntryType.Error);
            }
            finally
            {
                service.Dispose();
            }
        }

        public static void StopService(int timeoutMilliseconds)
        {
            ServiceController service = new ServiceController(_serviceName);

            try
            {
                TimeSpan timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds);

                if (service.Status == ServiceControllerStatus.Stopped)
                {
                    return;
                }

                service.Stop();

                int irestries = 0;
                // Same bounded wait as StartService: up to three waits, with the first two
                // timeouts swallowed and the third logged below.
                while (service.Status != ServiceControllerStatus.Stopped && irestries < 3)
                {
                    irestries++;
                    try { service.WaitForStatus(ServiceControllerStatus.Stopped, timeout); }
                    catch (System.ServiceProcess.TimeoutException) when (irestries < 3) { }
                }
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry(_serviceName, ex.ToString(), EventLogEntryType.Error);
            }
            finally
            {
                service.Dispose();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Initialize Component
        /// </summary>
        private void InitializeComponent()
        {
            this.PNHMProcessInstaller = new System.ServiceProcess.ServiceProcessInstaller();
            this.PNHMServiceInstaller = new System.ServiceProcess.ServiceInstaller();
            // 
            // serviceProcessInstaller1
            // 
            this.PNHMProcessInstaller.Account = ServiceAccount.LocalSystem;
            this.PNHMProcessInstaller.Password = null;
            this.PNHMProcessInstaller.Username = null;
            // 
            // serviceInstaller1
            // 
            this.PNHMServiceInstaller.Description = "Monitors Tallerel Outlook addin ";
            this.PNHMServiceInstaller.DisplayName = _serviceName;  // Tallerel HealthMonitor. don't change name.
            this.PNHMServiceInstaller.ServiceName = "PNHM";
            this.PNHMServiceInstaller.StartType = System.ServiceProcess.ServiceStartMode.Automatic;

            // Add installers to collection. Order is not important.
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {PNHMProcessInstaller, PNHMServiceInstaller});
        }
    }
}
