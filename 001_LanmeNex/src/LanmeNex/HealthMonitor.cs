/*
 * Runs as a Windows service that, while started, calls the registry monitor's DoWork every 30
 * seconds. The constructor builds the monitor over the system registry and wires up the timer.
 * OnStart and OnStop only switch that timer on and off, so the first check happens at the first
 * 30-second tick, not at start.
 */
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
        private readonly Timer timer = new Timer();
        public HealthMonitor()
        {
            InitializeComponent();
            registryMonitor = new RegistryMonitor(new SystemRegistry());
            timer.Interval = 30000; // wait 30 seconds.
            // Elapsed keeps firing every interval because the timer's AutoReset is left at its
            // default of true.
            timer.Elapsed += timer_Elapsed;
        }
        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            registryMonitor.DoWork();
        }

        /// <summary>
        /// windows service code methods
        /// </summary>
        /// <param name="args"></param>
        protected override void OnStart(string[] args)
        {
            timer.Enabled = true;
            timer.Start();
        }

        protected override void OnStop()
        {
            timer.Enabled = false;
            timer.Stop();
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
