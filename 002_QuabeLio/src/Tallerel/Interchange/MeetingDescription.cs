using System;
using System.Collections.Generic;

namespace Tallerel.Interchange
{
    /// <summary>A meeting on the booking server with its bookings (GetMeetingInfoByAppointmentId and a workflow's CompletionData).</summary>
    public class MeetingDescription
    {
        public string Location { get; set; }
        public string OutlookEntryId { get; set; }
        public Period MeetingPeriod { get; set; }
        public IList<BookingInfo> BookingInfo { get; set; } = new List<BookingInfo>();

        public class Period
        {
            public DateTime Start { get; set; }
            public DateTime End { get; set; }
            public string TimeZone { get; set; }
        }
    }
}
