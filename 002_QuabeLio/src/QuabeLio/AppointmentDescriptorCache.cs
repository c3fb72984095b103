using System.Collections.Generic;
using Newtonsoft.Json;
using QuabeLio.Descriptors;

namespace QuabeLio
{
    /// <summary>
    /// The last descriptor of each appointment (by global appointment id) handed to the server, so that the several
    /// change notifications Outlook raises for one save reach the server once.
    /// </summary>
    public class AppointmentDescriptorCache
    {
        readonly Dictionary<string, string> _descriptors = new Dictionary<string, string>();

        /// <summary>Stores the descriptor; false when it equals the one stored for the appointment.</summary>
        public bool Replace(AppointmentDescriptor descriptor)
        {
            var key = descriptor.Id == null ? "" : descriptor.Id.GlobalAppointmentId ?? "";
            var json = JsonConvert.SerializeObject(descriptor);
            lock (_descriptors)
            {
                string cached;
                if (_descriptors.TryGetValue(key, out cached) && cached == json) return false;
                _descriptors[key] = json;
                return true;
            }
        }
    }
}
