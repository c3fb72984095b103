using System;

namespace Tallerel
{
    /// <summary>A range with the ids of the time zones of its start and end (the end's defaults to the start's).</summary>
    public class DateTimeRangeWithZone : DateTimeRange
    {
        public DateTimeRangeWithZone(DateTime start, DateTime end, TimeZoneInfo timeZone, TimeZoneInfo endTimeZone = null)
            : base(start, end)
        {
            StartTimeZone = timeZone == null ? null : timeZone.Id;
            EndTimeZone = endTimeZone == null ? StartTimeZone : endTimeZone.Id;
        }

        public string StartTimeZone { get; private set; }
        public string EndTimeZone { get; private set; }
    }
}
