/*
 * Json.NET serialises every settable property here, and AppointmentDescriptorCache compares those
 * JSON strings to decide whether a descriptor has changed since it was last sent.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Tallerel;

namespace QuabeLio.Descriptors
{
    /// <summary>What the booking server is told about an appointment (the JSON of calendar events and synchronisation).</summary>
    public class AppointmentDescriptor
    {
        public string GlobalAppointmentId { get; set; }
        public string EntryId { get; set; }
        public string Subject { get; set; }
        public string Location { get; set; }
        public DateTimeRangeWithZone Period { get; set; }
        public MeetingStatus MeetingStatus { get; set; }
        public bool IsMeetingInvitation { get; set; }
        public ParticipantDescriptor Owner { get; set; }
        public ParticipantDescriptor Organizer { get; set; }
        public IList<ParticipantDescriptor> Participants { get; set; }

        /// <summary>
        /// Kept out of the JSON payload; each read builds a new AppointmentId from
        /// GlobalAppointmentId, and AppointmentId compares by that value rather than by reference.
        /// </summary>
        [JsonIgnore]
        public AppointmentId Id { get { return new AppointmentId { GlobalAppointmentId = GlobalAppointmentId }; } }
    }
}
