namespace QuabeLio
{
    /// <summary>The values of OlRecurrenceState, each also under the add-in's own name.</summary>
    public enum RecurrenceState
    {
        olApptNotRecurring = 0,
        NotRecurring = olApptNotRecurring,
        olApptMaster = 1,
        Master = olApptMaster,
        olApptOccurrence = 2,
        Occurrence = olApptOccurrence,
        olApptException = 3,
        Exception = olApptException,
    }
}
