/*
 * Holds a start and an end without checking their order, and formats both with the current
 * culture. ToString puts the start's short date before the two short times from ToTimeString.
 */
using System;

namespace Tallerel
{
    public class DateTimeRange
    {
        public DateTimeRange(DateTime start, DateTime end)
        {
            Start = start;
            End = end;
        }

        public DateTime Start { get; private set; }
        public DateTime End { get; private set; }

        /// <summary>E.g. "10:00 - 11:30".</summary>
        public string ToTimeString()
        {
            return string.Format("{0:t} - {1:t}", Start, End);
        }

        public override string ToString()
        {
            return string.Format("{0:d} {1}", Start, ToTimeString());
        }
    }
}
