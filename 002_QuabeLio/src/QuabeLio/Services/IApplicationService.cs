using System;
using System.Collections.Generic;
using Tallerel.Interchange;

namespace QuabeLio.Services
{
    /// <summary>The booking server's meeting and resource queries, and whether they can be made (connected and authenticated).</summary>
    public interface IApplicationService
    {
        bool IsAvailable { get; }
        event EventHandler AvailabilityChanged;
        int GetMeetingIdByAppointmentId(string appointmentId);
        MeetingDescription GetMeetingInfoByAppointmentId(string appointmentId);
        IList<ResourceDescription> GetResourceList(DateTime start, DateTime end);
        IList<ResourceDescription> GetOtherResourceList(DateTime start, DateTime end);
    }
}
