namespace QuabeLio.Descriptors
{
    /// <summary>Body of OutlookService.mvc/Synchronize: the owner's future appointments and the ids of those that could not be described.</summary>
    public class CalendarSyncRequest
    {
        public AppointmentDescriptor[] Appointments { get; set; }
        public AppointmentId[] IgnoreIds { get; set; }
        public string OwnerDistinguisedName { get; set; }
    }
}
