/*
 * Holds one participant's free/busy data; with both defaults, 30 days of 30-minute blocks gives 30
 * × 48 = 1440 characters.
 */
using System;
using Tallerel;

namespace QuabeLio.Descriptors
{
    /// <summary>A participant's free/busy string: one character per MinutesBlock minutes from FreeBusyRange.Start.</summary>
    public class FreeBusyDescriptor
    {
        public static int DefaultBlockSizeInMinutes { get { return 30; } }
        public static TimeSpan DefaultFreeBusyRangeDuration { get { return TimeSpan.FromDays(30); } }
        public DateTimeRangeWithZone FreeBusyRange { get; set; }
        public string FreeBusyString { get; set; }
        public bool FreeBusyWasLoaded { get; set; }
        public int MinutesBlock { get; set; }
    }
}
