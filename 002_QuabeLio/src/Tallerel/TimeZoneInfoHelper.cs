using System;

namespace Tallerel
{
    public static class TimeZoneInfoHelper
    {
        /// <summary>The local zone's own id is answered with the local zone, which the system list may not hold under that id.</summary>
        public static TimeZoneInfo FindSystemTimeZoneById(string id)
        {
            return id == Local.Id ? Local : TimeZoneInfo.FindSystemTimeZoneById(id);
        }

        public static TimeZoneInfo Local { get { return TimeZoneInfo.Local; } }
    }
}
