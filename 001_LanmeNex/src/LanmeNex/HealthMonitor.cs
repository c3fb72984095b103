using System.ServiceProcess;
using System.ComponentModel;
using Tallerel.Sys;
using System.Timers;

namespace LanmeNex
{
    public class HealthMonitor : ServiceBase
    {
        private readonly RegistryMonitor registryMonitor;
        private IContainer components;
        private readonly Timer t = new Timer();
        public HealthMonitor()
        {
            InitializeComponent();
            ISystemRegistry registry = new SystemRegistry();
            registryMonitor = new RegistryMonitor(registry);
            // The first check runs 30 seconds after start, not at start. System.Timers.Timer
            // repeats by default, so this is also the gap between checks.
            t.Interval = 30000; // wait 30 seconds.
            t.Elapsed += time_Elapsed;
        }
        /// <summary>
        /// Raised on a thread-pool thread, not on the thread that started the service.
        /// </summary>
        private void time_Elapsed(object sender, ElapsedEventArgs e)
        {
            registryMonitor.DoWork();
        }

        /// <summary>
        /// windows service code methods
        /// </summary>
        /// <param name="args"></param>
        protected override void OnStart(string[] args)
        {
            // Enabled and Start() do the same thing; calling both is harmless.
            t.Enabled = true;
            t.Start();
        }

        /// <summary>
        /// Stops further Elapsed events. A check already running is not waited for.
        /// </summary>
        protected override void OnStop()
        {
            t.Enabled = false;
            t.Stop();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            // To name the service, change the ServiceName property
            components = new Container();
            ServiceName = "Tallerel HealthMonitor";

        }
    }
}
