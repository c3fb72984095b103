namespace QuabeLio
{
    /// <summary>Switches the booking server sends on Connect; all off until then.</summary>
    public class ServerDefinedConfiguration
    {
        public bool CheckOnlyForAddInUpdatesOnce { get; set; }
        public bool QuickBookingEnabled { get; set; }
        public bool ResolveFreeBusy { get; set; }
        public bool ShowOpenInWebMenuItem { get; set; }
        public bool SuppressItemAddEvent { get; set; }
        public bool SyncOnlyCalendarEventsGeneratedByProfileUser { get; set; }
    }
}
