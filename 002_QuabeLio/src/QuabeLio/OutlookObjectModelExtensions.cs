/*
 * Extension helpers over Outlook interop objects that classify appointments and Exchange
 * connection modes, read MAPI properties, and resolve organizers and contacts. Helpers that obtain
 * an intermediate COM object, such as the session or a property accessor, release it in a finally
 * block once the result has been obtained, and leave the returned object to the caller.
 * GetContactSafely logs a failure and returns null instead of throwing.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Office.Interop.Outlook;
using Tallerel;
using O=Microsoft.Office.Interop.Outlook;

namespace QuabeLio
{
    public static class OutlookObjectModelExtensions
    {
        public static bool IsMeetingInvitation(this AppointmentItem item)
        {
            var status = item.MeetingStatus;
            // Received invitations that were later cancelled count as invitations too.
            return status == OlMeetingStatus.olMeetingReceived || status == OlMeetingStatus.olMeetingReceivedAndCanceled;
        }

        public static AddressEntry GetOrganizer(this AppointmentItem item)
        {
            // Reads a binary MAPI property by its proptag URL and converts it to the hex string
            // form that GetAddressEntryFromID takes; both values are dynamic and resolved at run
            // time.
            dynamic entryId = item.PropertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x00410102");
            dynamic entryIdHex = item.PropertyAccessor.BinaryToString(entryId);
            var session = item.Session;
            try
            {
                return session.GetAddressEntryFromID(entryIdHex);
            }
            finally
            {
                // The session is released whether or not the lookup threw, but the returned
                // AddressEntry is not released.
                if (session.IsComObject()) Marshal.ReleaseComObject(session);
            }
        }

        public static bool IsExchangeServerOnline(this O.OlExchangeConnectionMode connectionMode)
        {
            // Offline and disconnected modes, cached or not, return false; every other mode
            // returns true except olNoExchange.
            switch (connectionMode)
            {
                case O.OlExchangeConnectionMode.olOffline:
                case O.OlExchangeConnectionMode.olCachedOffline:
                case O.OlExchangeConnectionMode.olDisconnected:
                case O.OlExchangeConnectionMode.olCachedDisconnected:
                    return false;
                default:
                    return connectionMode != O.OlExchangeConnectionMode.olNoExchange;
            }
        }

        public static object GetProperty(this O.Recipient recipient, string schemaName)
        {
            O.PropertyAccessor accessor = null;
            try
            {
                accessor = recipient.PropertyAccessor;
                return accessor.GetProperty(schemaName);
            }
            finally
            {
                // The accessor stays null if reading PropertyAccessor threw, so the null check
                // guards the release.
                if (accessor != null && accessor.IsComObject()) Marshal.ReleaseComObject(accessor); 
            }
        }

        public static bool IsSendable(this Recipient recipient)
        {
           return recipient.Sendable;
        }

        [Flags]
        enum RecipientFlags : int
        {
            Sendable = 0x0001,
            Organizer = 0x0002,
            ExceptionalResponse = 0x0010,
            ExceptionalDeleted = 0x0020,
            Reserved1 = 0x0040,
            Reserved2 = 0x0080,
            Original = 0x0100,
            Reserved3 = 0x0200
        }

        public static bool IsExchangeRecipient(this O.Recipient recipient)
        {
            return IsExchangeAddress(recipient.AddressEntry);
        }


        public static bool IsExchangeAddress(this AddressEntry addressEntry)
        {
            // An exact, case-sensitive comparison with "EX"; every other address type returns
            // false.
            return addressEntry.Type == "EX";
        }

        public static ContactItem GetContactSafely(this AddressEntry addressEntry)
        {
            try
            {
                return addressEntry.GetContact();
            }
            catch (System.Exception ex)
            {
                // The log message identifies the entry by its Address, then by its Name, then
                // falls back to "N/A".
                Log.Error(UncategorizedLogEvents.Uncategorized_813, "Invoking AddressEntry.GetContact() resulted in an error for: " + (addressEntry.Address ?? addressEntry.Name ?? "N/A"), ex);
            }
            return null;
        }
   
    }
}
