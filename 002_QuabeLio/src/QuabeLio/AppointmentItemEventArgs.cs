/*
 * Event arguments holding a Guid that is set once by the constructor and cannot change afterwards.
 */
using System;

namespace QuabeLio
{
    public class AppointmentItemEventArgs : EventArgs
    {
        public AppointmentItemEventArgs(Guid applicationGuid)
        {
            ApplicationGuid = applicationGuid;
        }

        public Guid ApplicationGuid { get; private set; }
    }
}
