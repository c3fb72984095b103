/*
 * Log event kinds for the Outlook service, numbered upward from 3000 in declaration order.
 */
namespace Tallerel
{
    public enum OutlookServiceLogEvents
    {
        ClosedEventHandlerFailed = 3000,
        ComObjectNotDisposed,
        GetAppointmentParticipants,
        ItemSaved,
        ItemWrite,
        ResolveFilterForOutlookSync,
        SynchronizedCalendar,
    }
}
