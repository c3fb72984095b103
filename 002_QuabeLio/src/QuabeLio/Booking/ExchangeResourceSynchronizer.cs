/*
 * Keeps the attendees of an Outlook appointment aligned with the Exchange resources booked in a
 * meeting description. The check method reports whether the recipients already match. The sync
 * method edits them so they do: it turns a plain appointment into a meeting, adds each booked
 * resource not yet invited, and removes recipients belonging to a coexisting resource that is not
 * booked. Both methods skip invitations, cancelled items and calls with no coexisting resources,
 * and both hold the recipients collection inside a ComProxy using block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Outlook;
using Tallerel.Interchange;

namespace QuabeLio.Booking
{
    /// <summary>
    /// Takes care of exchange resource - invitee synchronization
    /// </summary>
    public class ExchangeResourceSynchronizer : IExchangeResourceSynchronizer
    {
        /// <summary>
        /// Returns false as soon as a recipient's address belongs to a coexisting resource that is
        /// not booked. Otherwise it returns true only if every booked resource matches some
        /// sendable invited address, compared case-insensitively.
        /// </summary>
        public bool IsInSyncWithMeetingDescription(OutlookAppointmentItem appointmentItem, MeetingDescription description, IList<ResourceDescription> coexistedExchangeResources)
        {
            // Invitations and cancelled items are left alone, and with no coexisting resources
            // there is nothing to compare against, so all of these count as in sync.
            if(appointmentItem.IsInvitation || appointmentItem.IsCancelled || !coexistedExchangeResources.Any())
                return true;

            // Booked Exchange resources, kept to one entry per Id even when several bookings share
            // the same resource.
            var resources = description.BookingInfo
                .Where(b => b.Resource != null && b.Resource.IsExchangeResource)
                .Select(b => b.Resource)
                .DistinctBy(r => r.Id)
                .ToList();

            // This cast throws if the wrapped item is not an AppointmentItem.
            var item = (AppointmentItem) appointmentItem.Item;

            // when meeting has bookings but it is still not turned into a meeting 
            if (resources.Any() && appointmentItem.MeetingStatus == MeetingStatus.Appointment)
                return false;

            // nothing to translate to attendees
            if(!resources.Any() && appointmentItem.MeetingStatus == MeetingStatus.Appointment)
                return true;

            using (var recipientsProxy = ComProxy.For<Recipients>(item.Recipients))
            {
                var recipients = recipientsProxy.Proxy;
                var count = recipients.Count;
                var invitedAttendeeAddresses = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

                // Outlook collections are 1-based, so the index runs from 1 up to and including
                // count.
                for (var i = 1; i < count + 1; i++)
                {
                    var recipient = recipients[i];
                    var address = recipient.Address;
                    
                    // Only non-empty, sendable addresses count as invited, but the
                    // coexisting-resource check below still runs for every recipient.
                    if(!string.IsNullOrEmpty(address) && recipient.IsSendable())
                        invitedAttendeeAddresses.Add(address);

                    if (coexistedExchangeResources.Any(x=>x.HasExchangeAddress(address)) &&
                        !resources.Any(x=>x.HasExchangeAddress(address)))
                        return false;
                }

                // Example: with booked resources R1 and R2 and only R1's address among the invited
                // addresses, R2 finds no match, so the result is false.
                return resources.All(res => invitedAttendeeAddresses.Any(res.HasExchangeAddress));
            }
        }

        /// <summary>
        /// Applies the changes that IsInSyncWithMeetingDescription checks for, editing the item's
        /// meeting status and recipients in place, and returns early on the same skipped cases.
        /// </summary>
        public void SyncAppointmentWithMeetingDescription(OutlookAppointmentItem appointmentItem, MeetingDescription description, IList<ResourceDescription> coexistedExchangeResources)
        {
            if (appointmentItem.IsInvitation || appointmentItem.IsCancelled || !coexistedExchangeResources.Any())
                return;

            var resources = description.BookingInfo
                .Where(b => b.Resource != null && b.Resource.IsExchangeResource)
                .Select(b => b.Resource)
                .DistinctBy(r => r.Id)
                .ToList();

            var item = (AppointmentItem) appointmentItem.Item;

            // when meeting has bookings but it is still not turned into a meeting 
            if (appointmentItem.MeetingStatus != MeetingStatus.Meeting)
            {
                // A non-meeting item with no booked resources is left unchanged. Otherwise the
                // item is switched to a meeting before any recipients are edited.
                if (!resources.Any())
                    return;

                item.MeetingStatus = OlMeetingStatus.olMeeting;
            }
            
            using (var recipientsProxy = ComProxy.For<Recipients>(item.Recipients))
            {
                var recipients = recipientsProxy.Proxy;
                var count = recipients.Count;
                var invitedAttendeeAddresses = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                // 1-based positions of recipients to drop. Removal waits until after the loop so
                // the loop's positions stay valid while it runs.
                var indices = new List<int>();

                for (var i = 1; i < count + 1; i++)
                {
                    // Each recipient gets its own proxy scope, so it is held only for one
                    // iteration.
                    using (var recipientProxy = ComProxy.For<Recipient>(recipients[i]))
                    {
                        var recipient = recipientProxy.Proxy;
                        var address = recipient.Address;

                        if (!string.IsNullOrEmpty(address) && recipient.IsSendable())
                            invitedAttendeeAddresses.Add(address);

                        // This is the same test the check method uses: a recipient whose address
                        // belongs to a coexisting resource but not to any booked resource is
                        // marked for removal.
                        if (coexistedExchangeResources.Any(x => x.HasExchangeAddress(address)) &&
                            !resources.Any(x => x.HasExchangeAddress(address)))
                            indices.Add(i);
                    }
                }

                // Each booked resource missing from the invited addresses is added by its Exchange
                // distinguished name and then resolved.
                foreach (var res in resources.Where(res => !invitedAttendeeAddresses.Any(res.HasExchangeAddress)))
                    using (var added = ComProxy.For<Recipient>(recipients.Add(res.ExchangeDistinguishedName)))
                        added.Proxy.Resolve();

                // Removing from the highest position down keeps lower positions stable. For
                // example, indices 2 and 4 are removed as 4 and then 2; removing 2 first would
                // shift the old 4 to 3.
                indices.Reverse();

                foreach (var i in indices)
                    recipients.Remove(i);
            }
        }
    }
}
