/*
 * Contract for checking whether an Outlook appointment matches a meeting description and a list of
 * coexisting Exchange resources, and for updating the appointment so it matches.
 */
using System.Collections.Generic;
using Tallerel.Interchange;

namespace QuabeLio.Booking
{
    public interface IExchangeResourceSynchronizer
    {
        bool IsInSyncWithMeetingDescription(OutlookAppointmentItem appointmentItem, MeetingDescription description, IList<ResourceDescription> coexistedExchangeResources);
        void SyncAppointmentWithMeetingDescription(OutlookAppointmentItem appointmentItem, MeetingDescription description, IList<ResourceDescription> coexistedExchangeResources);
    }
}
