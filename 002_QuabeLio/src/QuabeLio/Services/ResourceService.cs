/*
 * Loads the rooms and other resources for the appointment's current period in two server calls.
 */
using System.Collections.Generic;
using System.Linq;
using Tallerel.Interchange;

namespace QuabeLio.Services
{
    /// <summary>The server's rooms (IsRoom) and other resources with their availability for the appointment's current period.</summary>
    public class ResourceService
    {
        readonly IApplicationService _applicationService;
        readonly OutlookAppointmentItem _appointmentItem;

        public ResourceService(IApplicationService applicationService, OutlookAppointmentItem appointmentItem)
        {
            _applicationService = applicationService;
            _appointmentItem = appointmentItem;
        }

        public IList<ResourceDescription> LoadResources()
        {
            // Start and end are read once, so both lists cover the same period.
            var start = _appointmentItem.Start;
            var end = _appointmentItem.End;
            var rooms = _applicationService.GetResourceList(start, end);
            // The returned room objects are marked in place. In the combined list, rooms come
            // before other resources.
            foreach (var room in rooms) room.IsRoom = true;
            return rooms.Concat(_applicationService.GetOtherResourceList(start, end)).ToList();
        }
    }
}
