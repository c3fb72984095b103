/*
 * Describes one participant for the server. Clone makes a shallow copy, so the clone and the
 * original share the same FreeBusy object.
 */
using Microsoft.Office.Interop.Outlook;

namespace QuabeLio.Descriptors
{
    public class ParticipantDescriptor
    {
        public ParticipantDescriptor Clone()
        {
            return (ParticipantDescriptor)MemberwiseClone();
        }

        public string Company { get; set; }
        /// <summary>
        /// Built from the two name parts. For example, Firstname "Ann" with Lastname null gives
        /// "Ann " trimmed to "Ann"; both null give an empty string.
        /// </summary>
        public string DisplayName { get { return (Firstname + " " + Lastname).Trim(); } }
        public string ExchangeAddress { get; set; }
        public string Firstname { get; set; }
        public FreeBusyDescriptor FreeBusy { get; set; }
        public bool InvitationHasBeenSent { get; set; }
        public string Lastname { get; set; }
        public OlResponseStatus ResponseType { get; set; }
        public string SmtpAddress { get; set; }
    }
}
