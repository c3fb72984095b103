/*
 * Turns the recipients of an Outlook appointment into ParticipantDescriptor objects, optionally
 * with free/busy data. GetAppointmentParticipants picks which item to read, then
 * GetAppointmentParticipantsImpl puts the organizer first and walks the recipients. It skips those
 * with no address, non-sendable ones and non-user entries, and builds each remaining descriptor
 * from a cache, an Exchange user, a contact or the address entry itself. Descriptors that end up
 * with an SMTP address go into a static case-insensitive dictionary shared by all instances,
 * stored and handed out as clones without free/busy data. Free/busy lookups run only when
 * ResolveFreeBusy from the server configuration is true; otherwise, or after a failed retry, an
 * empty descriptor covering a default range is used.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Mail;
using Microsoft.Office.Interop.Outlook;
using Tallerel;
using QuabeLio.Booking;
using QuabeLio.Descriptors;
using Exception = System.Exception;

namespace QuabeLio
{
    internal class ParticipantResolver : IParticipantResolver
    {
        /// <summary>
        /// MAPI property path for the SMTP address, read from recipients and address entries when
        /// no SMTP address came from the other sources.
        /// </summary>
        private const string PidTagSmtpAddress = "http://schemas.microsoft.com/mapi/proptag/0x39FE001E";
        private readonly IOutlookContext _context;

        /// <summary>
        /// Static, so the cache is shared by every resolver instance for the life of the process;
        /// keys compare case-insensitively, so addresses differing only in case hit one entry. All
        /// access locks the dictionary itself.
        /// </summary>
        private static readonly Dictionary<string, ParticipantDescriptor> _participantDescriptors = new Dictionary<string, ParticipantDescriptor>(StringComparer.OrdinalIgnoreCase);

        public static ParticipantResolver Create(IOutlookContext context)
        {
            return new ParticipantResolver(context);
        }

        /// <summary>
        /// Fixed at construction from the server-defined configuration; when false,
        /// GetFreeBusyForParticipant returns an empty, not-loaded descriptor without querying the
        /// address entry.
        /// </summary>
        public bool ResolveFreeBusy { get; private set; }

        private ParticipantResolver(IOutlookContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");
            _context = context;
            ResolveFreeBusy = context.GetServerDefinedConfiguration().ResolveFreeBusy;
        }

        public IList<ParticipantDescriptor> GetAppointmentParticipants(OutlookAppointmentItem appointmentItem, bool includeFreeBusy)
        {
            if (appointmentItem == null)
                throw new ArgumentNullException("appointmentItem");

            // no attendees. should never happen.
            if (appointmentItem.MeetingStatus == MeetingStatus.olNonMeeting ||
                appointmentItem.MeetingStatus == MeetingStatus.olMeetingReceived ||
                appointmentItem.MeetingStatus == MeetingStatus.olMeetingReceivedAndCanceled)
                return new List<ParticipantDescriptor>();

            var timer = Stopwatch.StartNew();
            IList<ParticipantDescriptor> participants;

            // see http://support.microsoft.com/kb/171084
            if (appointmentItem.RecurrenceState == RecurrenceState.olApptMaster)
            {
                var parent = appointmentItem.Parent as OutlookAppointmentItem;
                participants = GetAppointmentParticipantsImpl(parent, includeFreeBusy);
            }
            else
            {
                participants = GetAppointmentParticipantsImpl(appointmentItem, includeFreeBusy);
            }

            timer.Stop();
            // The log lists each participant's display name and free/busy string, null where no
            // free/busy descriptor was attached, with the elapsed time.
            Log.Info(OutlookServiceLogEvents.GetAppointmentParticipants, "Retrieved participants",
                new
                {
                    AppointmentItem = appointmentItem.ToString(),
                    IncludeFreeBusy = includeFreeBusy,
                    Participants = participants.Select(p => new {p.DisplayName, FreeBusy = p.FreeBusy == null ? null : p.FreeBusy.FreeBusyString}),
                    timer.ElapsedMilliseconds
                });
            return participants;
        }

        private IList<ParticipantDescriptor> GetAppointmentParticipantsImpl(OutlookAppointmentItem appointmentItem, bool includeFreeBusy)
        {
            var participants = new List<ParticipantDescriptor>();

            // We'll get the Recipients manually and retain a referece until we're done, since otherwise it'll
            // be re-acquired on each iteration, which would have negative performance impact as well as unknown
            // side effects.
            ComProxy<Recipients> proxy = ComProxy.For<Recipients>(
                (appointmentItem.Item as AppointmentItem).Recipients
            );
            // The using block scopes the proxy to the whole loop and the summary log, so every
            // recipient access goes through the single proxy.Proxy reference.
            using (proxy)
            {
                var timer = Stopwatch.StartNew();
                // freeBusyTimer is started and stopped around each lookup, so its total covers
                // only free/busy time and is reported separately from the overall timer.
                var freeBusyTimer = new Stopwatch();
                var recipients = proxy.Proxy;
                var recipientCount = recipients.Count;

                // The organizer is always the first entry and is marked accepted and invited no
                // matter what the recipients say; organizerMailAddress is used only for the domain
                // comparison below and stays null when the organizer has no SMTP address.
                var organizer = appointmentItem.GetAppointmentOrganizer();
                var organizerMailAddress = string.IsNullOrEmpty(organizer.SmtpAddress) ? null : new MailAddress(organizer.SmtpAddress);
                organizer.ResponseType = ParticipantResponseType.Accepted;
                organizer.InvitationHasBeenSent = true;
                participants.Add(organizer);

                // Outlook collections are 1-based, so indices run from 1 to recipientCount
                // inclusive; with 3 recipients the loop visits 1, 2 and 3.
                for (var index = 1; index < recipientCount + 1; index++)
                {
                    var recipient = recipients[index];

                    // Resolve is tried only for unresolved recipients; its result appears only in
                    // the skip message below, and a failed resolution alone does not skip the
                    // recipient.
                    var resolved = recipient.Resolved;
                    if (!resolved)
                        resolved = recipient.Resolve(); // we do need to know if this resolution failed to prevent the code from going down a code path from which there's no escape.

                    var recipientName = recipient.Name ?? "[Unknown name]";
                    var recipientEmailAddress = recipient.Address;

                    // A recipient with no address is logged and skipped before any comparison,
                    // since every later step keys on the address.
                    if (recipientEmailAddress == null)
                    {
                        Log.Info(UncategorizedLogEvents.Uncategorized_473, string.Format("Skipped participant resolution of participant named '{0}' because Recipient.Address was null with resolution result: {1}.", recipientName, resolved));
                        continue;
                    }
                    // The organizer's recipient entry is matched case-insensitively against the
                    // Exchange distinguished name when there is one, otherwise against the SMTP
                    // address. Its free/busy goes onto the descriptor already at the head of the
                    // list; without an Exchange address it gets an empty descriptor instead of a
                    // lookup.
                    if (recipientEmailAddress.Equals(organizer.ExchangeAddress ?? organizer.SmtpAddress, StringComparison.OrdinalIgnoreCase))
                    {
                        // Get free/busy:
                        if (includeFreeBusy)
                        {
                            freeBusyTimer.Start();
                            organizer.FreeBusy = organizer.ExchangeAddress != null // can only get this locally if organizer is Exchange User
                                ? GetFreeBusyForParticipant(recipient.AddressEntry, appointmentItem.Start, true)
                                : CreateEmptyFreeBusyDescriptor(appointmentItem.Start);
                            freeBusyTimer.Stop();
                        }

                        continue; // don't add organizer to list of app participants.
                    }

                    if (!recipient.IsSendable())
                    {
                        Log.Info(UncategorizedLogEvents.Uncategorized_474, "Skipped participant resolution for " + recipientEmailAddress + " as it is not Sendable");
                        continue;
                    }

                    // Any exception while handling one recipient is logged and that recipient is
                    // left out; the loop goes on with the next index.
                    try
                    {
                        var addressEntry = recipient.AddressEntry;
                        if (addressEntry == null)
                        {
                            Log.Info(UncategorizedLogEvents.Uncategorized_475, "Skipped participant resolution for " + recipientEmailAddress + " as Recipient.AddressEntry was null");
                            continue;
                        }

                        // GetDisplayType only feeds the log text; the filter reads DisplayType
                        // directly, so only local users and remote users go on.
                        var displayType = GetDisplayType(addressEntry);
                        if (addressEntry.DisplayType != OlDisplayType.olUser && addressEntry.DisplayType != OlDisplayType.olRemoteUser)
                        {
                            var displayTypeString = displayType == null ? "N/A" : displayType.ToString();
                            Log.Info(UncategorizedLogEvents.Uncategorized_476, "Skipped participant resolution for " + recipientEmailAddress + " as its DisplayType was: " + displayTypeString);
                            continue;
                        }

                        ParticipantDescriptor participant;

                        if (addressEntry.IsExchangeAddress())
                        {
                            // Type = "EX" Addresses resolved through the GAL may be incomplete,
                            // e.g. not providing a Name when PersonalConfiguration.UseCachedExchangeMode = true.
                            // In such cases we'll want to replace the AddressEntry object with a more complete
                            // object as  provided by looking up the AddressEntry.Address (the full
                            // DistinguishedName) as a Recipient object through the NameSpace.GetRecipientFromID 
                            // method, which in turn allows us to get a more complete AddressEntry object.
                            if (addressEntry.GetContactSafely() != null)
                            {
                                // If the lookup returns null, the original address entry is kept
                                // and used for everything below.
                                var resolvedRecipient = LookupRecipientByDistinguishedName(addressEntry.Session, addressEntry.Address);
                                if (resolvedRecipient != null)
                                    addressEntry = resolvedRecipient.AddressEntry;
                            }
                        }

                        // If a non-null value was specifically assigned, we'll use that. Otherwise we'll use whatever
                        // we resolved via the Recipient object.
                        if (!string.IsNullOrEmpty(addressEntry.Address))
                            recipientEmailAddress = addressEntry.Address;
                        if (!string.IsNullOrEmpty(addressEntry.Name))
                            recipientName = addressEntry.Name;
                        // On a cache hit the clone is used as is, including its SMTP address; on a
                        // miss the entry is parsed and, if it still lacks an SMTP address, the
                        // recipient's SMTP property is tried. Only descriptors with an SMTP
                        // address are cached, so others are parsed again on every call.
                        if (!TryGetKnownParticipantDescriptorByAddress(recipientEmailAddress, out participant))
                        {
                            participant = ParseParticipant(addressEntry);
                            if (string.IsNullOrEmpty(participant.SmtpAddress))
                            {
                                try
                                {
                                    // Convert.ToString turns a null property value into an empty
                                    // string, so the check below still treats it as missing.
                                    participant.SmtpAddress = Convert.ToString(recipient.GetProperty(PidTagSmtpAddress));
                                }
                                catch (Exception ex)
                                {
                                    Log.Error(UncategorizedLogEvents.Uncategorized_734, "Retrieving recipient SMTP address through it's PropertyAccessor failed for address: " + recipientEmailAddress, ex);
                                }
                            }
                            if (!string.IsNullOrEmpty(participant.SmtpAddress))
                            {
                                AddKnownParticipantDescriptorByAddress(recipientEmailAddress, participant);
                            }
                        }

                        // Invitation and response state come from this recipient every time, so
                        // they fit this appointment even when the descriptor came from the cache.
                        var trackingStatus = recipient.TrackingStatus;
                        participant.InvitationHasBeenSent = trackingStatus != OlTrackingStatus.olTrackingNone;
                        participant.ResponseType = recipient.MeetingResponseStatus;

                        // Get free/busy:
                        if (includeFreeBusy)
                        {
                            var participantMailAddress = string.IsNullOrEmpty(participant.SmtpAddress) ? null : new MailAddress(participant.SmtpAddress);

                            // Two addresses count as the same domain when their MailAddress hosts,
                            // the parts after the @, are equal; if either address is missing the
                            // result is false.
                            var participantIsInMyDomain = (organizerMailAddress != null && participantMailAddress != null && organizerMailAddress.Host == participantMailAddress.Host);
                            // Since && binds tighter than ||, free/busy is looked up for every
                            // Exchange entry, and for an SMTP entry only when it shares the
                            // organizer's domain; any other entry gets an empty descriptor.
                            var lookUpFreeBusy = addressEntry.IsExchangeAddress() || addressEntry.Type == "SMTP" && participantIsInMyDomain;

                            Log.Info(OutlookAddInLogEvents.ShouldWeLookUpFreeBusy, "Should we look up free busy time?", new
                            {
                                addressEntry.Type,
                                organizerSmtpAddress = organizer.SmtpAddress,
                                participantSmtpAddress = participant.SmtpAddress,
                                participantIsInMyDomain,
                                lookUpFreeBusy
                            });

                            // .Type is "SMTP" and "EX" for Exchange member

                            freeBusyTimer.Start();
                            participant.FreeBusy = lookUpFreeBusy
                                ? GetFreeBusyForParticipant(addressEntry, appointmentItem.Start, true)
                                : CreateEmptyFreeBusyDescriptor(appointmentItem.Start);
                            freeBusyTimer.Stop();
                        }

                        // Recipients that pass every check are added after the organizer, in
                        // recipient order.
                        participants.Add(participant);
                    }
                    catch (Exception ex)
                    {
                        Log.Error(OutlookAddInLogEvents.ResolvedParticipantsFailed, "Parsing participant failed", new { participantName = recipientName, emailAddress = recipientEmailAddress, AppointmentItem = appointmentItem.ToString(), IncludeFreeBusy = includeFreeBusy }, ex);
                    }
                }

                timer.Stop();
                // Count is the number of recipients read, while ResolvedCount is the list size
                // including the organizer entry added before the loop.
                Log.Info(OutlookAddInLogEvents.ResolvedParticipants, "Resolved participants.",
                    new
                    {
                        Count = recipientCount,
                        ResolvedCount = participants.Count,
                        AppointmentItem = appointmentItem.ToString(),
                        timer.ElapsedMilliseconds,
                        StartDateTime = appointmentItem.Start.ToString("s"),
                        EndDateTime = appointmentItem.End.ToString("s"),
                        AppointmentItemId = appointmentItem.GetAppointmentId().ToString(),
                        IncludeFreeBusy = includeFreeBusy,
                        FreeBusyMilliseconds = freeBusyTimer.ElapsedMilliseconds
                    });
            }

            return participants;
        }

        /// <summary>
        /// Wraps the DisplayType read so a failure is logged and becomes null instead of ending
        /// this recipient's handling.
        /// </summary>
        private OlDisplayType? GetDisplayType(AddressEntry addressEntry)
        {
            try
            {
                return addressEntry.DisplayType;
            }
            catch (System.Exception ex)
            {
                Log.Error(
                    UncategorizedLogEvents.Uncategorized_736,
                    $"Error on attempt to access AddressEntry.DisplayType for address: {addressEntry.Address ?? "N/A"}",
                    ex);

                return null;
            }
        }

        /// <summary>
        /// Get Free/Busy for a contact.
        /// </summary>
        /// <param name="recipient">The recipient.</param>
        /// <param name="startDate">The start date.</param>
        /// <param name="retryOnError">Whether to retry once if the lookup fails.</param>
        /// <returns>A free/busy descriptor, holding the loaded free/busy string if the lookup succeeded</returns>
        internal FreeBusyDescriptor GetFreeBusyForParticipant(AddressEntry recipient, DateTime startDate, bool retryOnError)
        {
            if (recipient == null)
            {
                throw new ArgumentNullException("recipient");
            }

            // The empty descriptor is built first so that its clamped range start is also the
            // lookup start, and so that it is what comes back when ResolveFreeBusy is false or the
            // lookup fails.
            var freeBusyDescriptor = CreateEmptyFreeBusyDescriptor(startDate);

            if (ResolveFreeBusy)
            {
                try
                {
                    var start = freeBusyDescriptor.FreeBusyRange.Start;
                    // The last argument asks for the detailed status per block; each character of
                    // the result covers one block of DefaultBlockSizeInMinutes.
                    var freeBusyString = recipient.GetFreeBusy(start, FreeBusyDescriptor.DefaultBlockSizeInMinutes, true);

                    freeBusyDescriptor.FreeBusyString = freeBusyString;
                    // The range end is recomputed from the string length, replacing the default
                    // duration: with 30-minute blocks, a 96-character string ends the range 48
                    // hours after start.
                    freeBusyDescriptor.FreeBusyRange = new DateTimeRangeWithZone(start, start.AddMinutes(FreeBusyDescriptor.DefaultBlockSizeInMinutes * freeBusyString.Length), TimeZoneInfoHelper.Local);
                    freeBusyDescriptor.FreeBusyWasLoaded = true;
                }
                catch (Exception ex)
                {
                    // With retryOnError true the method calls itself once with false, so there are
                    // at most two attempts; a second failure is logged as an error and the empty
                    // descriptor is returned.
                    if (retryOnError)
                    {
                        Log.Info(UncategorizedLogEvents.Uncategorized_478, string.Format("An error occurred while attempting to get free/busy information for '{0}'. Retrying ...", recipient.Name ?? "[Unknown]"));
                        // Try again:
                        return GetFreeBusyForParticipant(recipient, startDate, false);
                    }
                    Log.Error(UncategorizedLogEvents.Uncategorized_737, string.Format("Retry didn't succeed while attempting to get free/busy information for '{0}':", recipient.Name ?? "[Unknown]"), ex);
                }
            }
            return freeBusyDescriptor;
        }

        /// <summary>
        /// Converts a legacy Exchange distinguished name to an entry ID and asks the session for
        /// that recipient. Null arguments, or a name that fails the legacy format check, throw; any
        /// failure during conversion or lookup is logged and returns null.
        /// </summary>
        internal static Recipient LookupRecipientByDistinguishedName(NameSpace session, string distinguishedName)
        {
            if (session == null)
                throw new ArgumentNullException("session");
            if (distinguishedName == null)
                throw new ArgumentNullException("distinguishedName");
            if (!Utils.IsLegacyExchangeDistinguishedName(distinguishedName))
                throw new ArgumentOutOfRangeException("distinguishedName");

            try
            {
                var entryId = Utils.ConvertLegacyExchangeDistinguishedNameToEntryID(distinguishedName);
                return session.GetRecipientFromID(entryId);
            }
            catch (System.Exception ex)
            {
                Log.Error(UncategorizedLogEvents.Uncategorized_814, "LookupRecipientByDistinguishedName failed", ex);
                return null;
            }
        }

        private static FreeBusyDescriptor CreateEmptyFreeBusyDescriptor(DateTime startDate)
        {
            // Free/busy data from this server can never extend into the past (actually, it can never extend
            // beyond today - however we extend it a little further into the past since we need free/busy 
            // time for our date selection range [even that you can't see dates in the past = you can still
            // get free/busy data for them]).

            var clientStart = startDate.AddDays(-7).Date;
            var now = DateTime.Now;
            // clientStart is midnight seven days before startDate; if that is earlier than now it
            // becomes today's midnight. For a start ten days ahead the range begins three days
            // ahead; for a start three days ahead it begins today. The end is always the start
            // plus DefaultFreeBusyRangeDuration.
            if (clientStart < now)
                clientStart = now.Date;
            var clientEnd = clientStart.Add(FreeBusyDescriptor.DefaultFreeBusyRangeDuration);
            
            return new FreeBusyDescriptor
            {
                FreeBusyString = string.Empty,
                FreeBusyWasLoaded = false,
                FreeBusyRange = new DateTimeRangeWithZone(clientStart, clientEnd, TimeZoneInfoHelper.Local),
                MinutesBlock = FreeBusyDescriptor.DefaultBlockSizeInMinutes
            };
        }

        /// <summary>
        /// Exchange entries are always parsed from the address entry; for other entries, the
        /// attached contact, or else a match in the default Contacts folder, is preferred, and the
        /// entry is used only when neither exists.
        /// </summary>
        internal ParticipantDescriptor ParseParticipant(AddressEntry addressEntry)
        {
            ParticipantDescriptor participant;
            if (addressEntry.IsExchangeAddress())
            {
                participant = ParseAddressEntry(addressEntry);
            }
            else
            {
                var addressAsContact = addressEntry.GetContactSafely() ?? FindAsContact(addressEntry);
                // Contact-based descriptors take their SMTP address from the entry's Address, not
                // from the contact.
                participant = addressAsContact == null ? ParseAddressEntry(addressEntry) : ParseContact(addressAsContact, addressEntry.Address);
            }
            return participant;
        }

        private ContactItem FindAsContact(AddressEntry addressEntry)
        {
            var items = addressEntry.Session.GetDefaultFolder(OlDefaultFolders.olFolderContacts).Items;

            var address = addressEntry.Address;
            try
            {
                // EscapeFilter doubles single quotes so the address cannot end the quoted filter
                // value early; a null address formats as an empty value. Find gives the first
                // matching item, and any exception is logged and returns null.
                var filter = string.Format("[Email1Address]='{0}'",
                                           EscapeFilter(address));

                return (ContactItem) items.Find(filter);
            }
            catch (Exception ex)
            {
                Log.Error(UncategorizedLogEvents.Uncategorized_738, string.Format("Could not look up AddressEntry as ContactItem: {0}", address ?? "<Null>"), ex );

                return null;
            }
        }

        /// <summary>
        /// ExchangeUser is fetched only for Exchange entries, and only when the connection mode
        /// reports the server online; otherwise, or if the call throws, it stays null, the name and
        /// address helpers fall back to the entry, and the company becomes empty.
        /// </summary>
        private ParticipantDescriptor ParseAddressEntry(AddressEntry addressEntry)
        {
            var participant = new ParticipantDescriptor();
            ExchangeUser exchangeUser = null;

            if (addressEntry.IsExchangeAddress())
            {
                participant.ExchangeAddress = addressEntry.Address; // the distinguised name used by Exchange

                try
                {
                    if (_context.ExchangeConnectionMode.IsExchangeServerOnline())
                        exchangeUser = addressEntry.GetExchangeUser();
                    else
                    {
                        Log.Info(UncategorizedLogEvents.Uncategorized_479,
                            string.Format(
                                "Skipped retrieving ExchangeUser for address '{0}', as Exchange connection appears to be offline: {1}",
                                addressEntry.Address, _context.ExchangeConnectionMode));
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(UncategorizedLogEvents.Uncategorized_739, "AddressEntry.GetExchangeUser() failed for address: " + addressEntry.Address, ex);
                }
            }

            participant.Firstname = GetFirstname(addressEntry, exchangeUser);
            participant.Lastname = GetLastname(addressEntry, exchangeUser);
            participant.SmtpAddress = GetSmtpAddress(addressEntry, exchangeUser);
            participant.Company = GetCompany(addressEntry, exchangeUser);

            return participant;
        }

        private static ParticipantDescriptor ParseContact(ContactItem contact, string emailAddress)
        {
            return new ParticipantDescriptor
            {
                Firstname = contact.FirstName,
                Lastname = contact.LastName,
                SmtpAddress = emailAddress,
                Company = contact.CompanyName
            };
        }

        private static string EscapeFilter(string filter)
        {
            if (filter == null)
                return null;

            return filter.Replace("'", "''");
        }

        /// <summary>
        /// Tries ExchangeUser.FirstName when non-empty, then the first name parsed from the entry's
        /// Name, then the whole Name unchanged.
        /// </summary>
        private string GetFirstname(AddressEntry addressEntry, Microsoft.Office.Interop.Outlook.ExchangeUser exchangeUser)
        {
            if (exchangeUser != null)
            {
                string firstname = null;
                try
                {
                    firstname = exchangeUser.FirstName;
                }
                catch (Exception ex)
                {
                    Log.Error(UncategorizedLogEvents.Uncategorized_740, "ExchangeUser.FirstName failed for address: " + addressEntry.Address, ex);
                }
                if (!string.IsNullOrEmpty(firstname))
                    return firstname;
            }

            var name = ParsePersonName(addressEntry.Name);
            if (name != null) return name.FirstName;

            return addressEntry.Name;
        }

        /// <summary>
        /// Same order as GetFirstname, except that when Name cannot be parsed the last name is an
        /// empty string, not the whole name.
        /// </summary>
        private string GetLastname(AddressEntry addressEntry, Microsoft.Office.Interop.Outlook.ExchangeUser exchangeUser)
        {
            if (exchangeUser != null)
            {
                string lastname = null;
                try
                {
                    lastname = exchangeUser.LastName;
                }
                catch (Exception ex)
                {
                    Log.Error(UncategorizedLogEvents.Uncategorized_741, "ExchangeUser.LastName failed for address: " + addressEntry.Address, ex);
                }
                if (!string.IsNullOrEmpty(lastname))
                    return lastname;
            }

            var name = ParsePersonName(addressEntry.Name);
            return name != null ? name.LastName : "";
        }

        /// <summary>
        /// An ExchangeUser's PrimarySmtpAddress is returned even when empty, as long as reading it
        /// does not throw. Non-Exchange entries return Address directly; Exchange entries without a
        /// usable ExchangeUser read the SMTP MAPI property and return null if that fails.
        /// </summary>
        private string GetSmtpAddress(AddressEntry addressEntry, Microsoft.Office.Interop.Outlook.ExchangeUser exchangeUser)
        {
            if (exchangeUser != null)
            {
                try
                {
                    return exchangeUser.PrimarySmtpAddress;
                }
                catch (Exception ex)
                {
                    Log.Error(UncategorizedLogEvents.Uncategorized_742, "ExchangeUser.PrimarySmtpAddress failed for address: " + addressEntry.Address, ex);
                }
            }

            if (!addressEntry.IsExchangeAddress())
                return addressEntry.Address;

            // Try to get the SMTP Address from the AddressEntry's PropertyAccessor:
            try
            {
                dynamic smtpAddress = addressEntry.PropertyAccessor.GetProperty(PidTagSmtpAddress);
                return System.Convert.ToString(smtpAddress);
            }
            catch (Exception ex)
            {
                Log.Error(UncategorizedLogEvents.Uncategorized_743, "AddressEntry lookup of PidLidSmtpAddress failed for address: " + addressEntry.Address, ex);
                return null;
            }
        }

        /// <summary>
        /// Only an ExchangeUser supplies a company; in every other case the result is an empty
        /// string, never null.
        /// </summary>
        private string GetCompany(AddressEntry addressEntry, Microsoft.Office.Interop.Outlook.ExchangeUser exchangeUser)
        {
            string company = null;
            if (exchangeUser != null)
            {
                try
                {
                    company = exchangeUser.CompanyName;
                }
                catch (Exception ex)
                {
                    Log.Error(UncategorizedLogEvents.Uncategorized_744, "ExchangeUser.CompanyName failed for address: " + addressEntry.Address, ex);
                }
            }
            return company ?? string.Empty;
        }

        /// <summary>
        /// Returns whatever TryParse leaves in the out value and ignores its success flag; callers
        /// treat a null result as unparsed.
        /// </summary>
        private static PersonName ParsePersonName(string name)
        {
            PersonName parsed;
            PersonName.TryParse(name, out parsed);
            return parsed;
        }

        /// <summary>
        /// Returns a clone, so callers can set response, invitation and free/busy state without
        /// changing the cached copy. A miss sets descriptor to null, and a null address throws
        /// before the lock is taken.
        /// </summary>
        internal static bool TryGetKnownParticipantDescriptorByAddress(string address, out ParticipantDescriptor descriptor)
        {
            if (address == null)
                throw new ArgumentNullException("address");

            lock (_participantDescriptors)
            {
                ParticipantDescriptor participant;
                if (_participantDescriptors.TryGetValue(address, out participant))
                {
                    descriptor = participant.Clone();
                    return true;
                }
            }

            descriptor = null;
            return false;
        }

        private static void AddKnownParticipantDescriptorByAddress(string address, ParticipantDescriptor descriptor)
        {
            if (address == null)
                throw new ArgumentNullException("address");
            if (descriptor == null)
                throw new ArgumentNullException("descriptor");

            // The cached copy is a clone with FreeBusy cleared, so later changes to the caller's
            // descriptor do not reach the cache; adding the same address again overwrites the
            // earlier entry.
            var copy = descriptor.Clone();
            copy.FreeBusy = null; // do not let this state leak out (we don't want free busy info to persist).

            lock (_participantDescriptors)
            {
                _participantDescriptors[address] = copy;
            }
        }
    }
}
