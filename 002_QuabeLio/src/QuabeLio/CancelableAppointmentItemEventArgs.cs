using System;

namespace QuabeLio
{
    /// <summary>A handler sets Cancel to keep the item open.</summary>
    public class CancelableAppointmentItemEventArgs : AppointmentItemEventArgs
    {
        public CancelableAppointmentItemEventArgs(Guid applicationGuid) : base(applicationGuid) { }
        public bool Cancel { get; set; }
    }
}
