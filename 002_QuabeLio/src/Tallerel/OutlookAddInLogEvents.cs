/*
 * Event kinds for the add-in's log entries. Numbering starts at 2000, and each later member is one
 * more than the one before, so inserting a member anywhere but the end changes the numbers of all
 * that follow.
 */
namespace Tallerel
{
    public enum OutlookAddInLogEvents
    {
        ApplicationStartedInHeadlessMode = 2000,
        AppointmentOwnerRetrieved,
        CalendarItemAddTriggered,
        CouldNotSetupFakeHttpServer,
        DebugModeEnabled,
        ErrorWhenStoppingAddIn,
        ExplorerCount,
        InitializationError,
        InitializationStarted,
        ResolvedParticipants,
        ResolvedParticipantsFailed,
        ShouldWeLookUpFreeBusy,
        StartAddIn,
        StopAddIn,
        SuppressedItemAdd,
        TimeZoneChanged,
        UnableToDetermineDisplayName,
        UnableToDetermineDistinguishedName,
        UnableToDetermineSessionEntryId,
        Vs2010ManifestUriSchemeWasNotUpdated,
        Vs2010ManifestUriSchemeWasUpdatedInRegistry,
        ModuleInitialized,
        ModuleInitializationFailed,
        ModulesDisposed,
        BackgroundTaskFailed,
        DebugAssertFailed,
        AddInUpdateCheckFailed,
    }
}
