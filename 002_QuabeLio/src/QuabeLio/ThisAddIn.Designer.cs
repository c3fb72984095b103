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

        internal IList<IFormRegion> GetFormRegions() { throw new NotImplementedException(); }
        internal object GetFormRegions(object windowContext, Type type) { throw new NotImplementedException(); }

        private void ThisAddIn_Startup(object sender, EventArgs e) { throw new NotImplementedException(); }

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
