using System;
using Microsoft.Office.Interop.Outlook;

namespace QuabeLio.Calendar
{
    internal partial class CalendarMonitor
    {
        public void Monitor() { throw new NotImplementedException(); }
        private bool HookupCalendarEvents(MAPIFolder folder) { throw new NotImplementedException(); }
    }
}
