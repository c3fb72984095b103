/*
 * Shows an important-message menu item once the add-in is suspended. Clicking it displays the
 * suspension reason, which is read from the connectivity token at click time.
 */
using System;
using Microsoft.Office.Tools.Ribbon;
using QuabeLio.Booking;
using QuabeLio.Net;

namespace QuabeLio.Modules
{
    public class SuspensionModule : TallerelAddInModule<ThisAddIn>
    {
        public SuspensionModule(ITallerelHttpSession session) : base(session) { }
        protected override InitializationResult DoInitialization()
        {
            Menu.ImportantMessageMenuItem.Click += ImportantMessageMenuItem_Click;
            return InitializationResult.OK;
        }

        protected override void OnAddInSuspended(Booking.AddInSuspension suspension)
        {
            // No code in this class hides the item again, so it stays shown from here on.
            Menu.ImportantMessageMenuItem.Enabled = true;
            Menu.ImportantMessageMenuItem.Visible = true;
        }

        private void ImportantMessageMenuItem_Click(object sender, EventArgs e)
        {
            Notifier.Information(Connectivity.Token.GetAddInSuspension().SuspensionReason);
        }
    }
}
