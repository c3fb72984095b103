/*
 * Message keys are exposed as properties, so callers write Messages.X.Localize() instead of
 * literals; each property returns exactly its own name.
 */
namespace QuabeLio.Booking
{
    /// <summary>Keys of the localized messages (see Localization/Localizer.resx).</summary>
    public static class Messages
    {
        /// <summary>
        /// A key with no matching resx entry is not an error, because Localizer.Localize returns
        /// the key string and the user then sees it verbatim.
        /// </summary>
        public static string CouldNotBookResource { get { return "CouldNotBookResource"; } }
        public static string CouldNotConnectToServer { get { return "CouldNotConnectToServer"; } }
        public static string ErrorInitializeAddin { get { return "ErrorInitializeAddin"; } }
        public static string NewVersionAvailable { get { return "NewVersionAvailable"; } }
        public static string NoVersionAvailable { get { return "NoVersionAvailable"; } }
        public static string SynchronizationWarningMessage { get { return "SynchronizationWarningMessage"; } }
        public static string Synchronizing { get { return "Synchronizing"; } }
        public static string SyncStatusEnd { get { return "SyncStatusEnd"; } }
        public static string SyncStatusStart { get { return "SyncStatusStart"; } }
        public static string UnableToOpenDefaultBrowser { get { return "UnableToOpenDefaultBrowser"; } }
    }
}
