using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Office.Tools.Outlook;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools;
using Tallerel.Net.Server;

namespace QuabeLio
{
    public sealed partial class ThisAddIn
    {
        internal Application Application;
        internal CustomTaskPaneCollection CustomTaskPanes;
        private object missing = Type.Missing;
        private static Stopwatch stopwatch;
        private OutlookProfile currentProfile;
        private bool startedInHeadlessMode;
        private FixResult vs2010FixResult;
        private FakeHttpServer httpServer;
        private ExecuteOnce initialization;

        /// <summary>The add-in declares no form regions.</summary>
        internal IList<IFormRegion> GetFormRegions() { return new List<IFormRegion>(); }

        internal object GetFormRegions(object windowContext, Type type) { return Activator.CreateInstance(type, GetFormRegions()); }

        /// <summary>
        /// Applies the VS2010 manifest fix, then initializes the add-in once: at once when an explorer is open, else
        /// (Outlook started headless) when the first explorer opens.
        /// </summary>
        private void ThisAddIn_Startup(object sender, EventArgs e)
        {
            vs2010FixResult = FixVisualStudio2010ToolsForOfficeManifestUriSchemeIssue();
            initialization = new ExecuteOnce(PerformInitialization);
            if (IsOutlookInHeadlessMode())
            {
                startedInHeadlessMode = true;
                LogHeadlessMode();
                Application.Explorers.NewExplorer += initialization_Explorers_NewExplorer;
            }
            else
            {
                initialization.Execute();
            }
        }

        private enum Fix { NotApplicable, AlreadyFixed, Fixed, CannotFix }

        private partial class FixResult
        {
            public static FixResult NotApplicable { get; set; }
            public static FixResult AlreadyFixed { get; set; }
            public Fix AppliedFix { get; set; }
            public bool IssueDetected { get; set; }
        }
    }
}
