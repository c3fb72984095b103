/*
 * Carries the status code AddInUpdater reports after an update check; Status is one of the three
 * constants below.
 */
using System;

namespace QuabeLio.Booking
{
    public class AddInUpdateEventArgs : EventArgs
    {
        public const int NoUpdateAvailable = 0;
        public const int UpdateAvailable = 1;
        public const int CheckFailed = 2;

        public AddInUpdateEventArgs(int status) { Status = status; }

        public int Status { get; }
    }
}
