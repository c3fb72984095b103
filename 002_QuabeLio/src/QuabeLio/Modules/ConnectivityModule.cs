/*
 * Manages the connect menu item and the connection attempts: one silent attempt at initialization
 * and one for each click, each run through SafeThreadPool. The item is disabled and captioned as
 * connecting before each attempt. OnConnectivityChanged later hides it when connected, or restores
 * its caption and enables it when not.
 */
using System;
using QuabeLio.Booking;
using QuabeLio.Localization;
using QuabeLio.Net;
using Tallerel.Threading;

namespace QuabeLio.Modules
{
    [InitializationOrder(Int32.MinValue)]
    public class ConnectivityModule : TallerelAddInModule<ThisAddIn>
    {
        public ConnectivityModule(ITallerelHttpSession session) : base(session) { }
        protected override InitializationResult DoInitialization()
        {
            Menu.ConnectItem.Click += ConnectItem_Click;
            ConnectToService(false);
            return InitializationResult.OK;
        }

        private void ConnectItem_Click(object sender, EventArgs e)
        {
            // Passing true makes a failed attempt show a message, while the start-up attempt stays
            // silent.
            ConnectToService(true);
        }

        private void ConnectToService(bool userClicked)
        {
            // Disabling the item first stops repeated clicks from starting overlapping attempts
            // while this one runs.
            Menu.ConnectItem.Enabled = false;
            Menu.ConnectItem.Caption = Buttons.ConnectingToTallerelBooking.Localize();

            SafeThreadPool.Execute(delegate
            {
                var successfullyConnected = Connectivity.Connect();
                if (userClicked && !successfullyConnected)
                    Notifier.Information(Messages.CouldNotConnectToServer.Localize());
            });
        }

        protected override void OnConnectivityChanged()
        {
            if (Connectivity.IsConnected)
            {
                Menu.ConnectItem.Visible = false;
            }
            else
            {
                Menu.ConnectItem.Caption = Buttons.ConnectToTallerelBooking.Localize();
                Menu.ConnectItem.Visible = true;
                Menu.ConnectItem.Enabled = true;
            }
        }
    }
}
