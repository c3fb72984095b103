namespace QuabeLio
{
    /// <summary>The values of OlMeetingStatus, each also under the add-in's own name.</summary>
    public enum MeetingStatus
    {
        olNonMeeting = 0,
        Appointment = olNonMeeting,
        olMeeting = 1,
        Meeting = olMeeting,
        olMeetingReceived = 3,
        MeetingReceived = olMeetingReceived,
        olMeetingCanceled = 5,
        MeetingCanceled = olMeetingCanceled,
        olMeetingReceivedAndCanceled = 7,
        MeetingReceivedAndCanceled = olMeetingReceivedAndCanceled,
    }
}
