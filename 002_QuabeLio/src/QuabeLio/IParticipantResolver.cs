/*
 * Contract for listing an appointment's participants, with free/busy data included when the caller
 * asks for it.
 */
using System.Collections.Generic;
using QuabeLio.Descriptors;

namespace QuabeLio
{
    public interface IParticipantResolver
    {
        bool ResolveFreeBusy { get; }
        IList<ParticipantDescriptor> GetAppointmentParticipants(OutlookAppointmentItem appointmentItem, bool includeFreeBusy);
    }
}
