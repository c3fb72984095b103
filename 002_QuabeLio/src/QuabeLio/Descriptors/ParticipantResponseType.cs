/*
 * Names Outlook's accepted response status, for comparison with ResponseType.
 */
using Microsoft.Office.Interop.Outlook;

namespace QuabeLio.Descriptors
{
    public static class ParticipantResponseType
    {
        public const OlResponseStatus Accepted = OlResponseStatus.olResponseAccepted;
    }
}
