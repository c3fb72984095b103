/*
 * Records the profile user's names, entry id, email address and Exchange mode. All of them are set
 * only in the constructor. OutlookContext reads them for the add-in info and the debug text.
 */
namespace QuabeLio
{
    /// <summary>The Outlook profile's user, as read from the session at start.</summary>
    public class OutlookProfile
    {
        /// <summary>
        /// The parameter order differs from the order the properties are declared in: the
        /// distinguished name comes before the entry id, and the email address after it.
        /// </summary>
        public OutlookProfile(string displayName, string userDistinguishedName, string userEntryID, string userEmailAddress, bool isExchangeProfile, bool isRunningInNonCachedExchangeMode)
        {
            DisplayName = displayName;
            UserDistinguishedName = userDistinguishedName;
            UserEntryID = userEntryID;
            UserEmailAddress = userEmailAddress;
            IsExchangeProfile = isExchangeProfile;
            IsRunningInNonCachedExchangeMode = isRunningInNonCachedExchangeMode;
        }

        public string DisplayName { get; private set; }
        public string UserDistinguishedName { get; private set; }
        public string UserEmailAddress { get; private set; }
        public string UserEntryID { get; private set; }
        public bool IsExchangeProfile { get; private set; }
        public bool IsRunningInNonCachedExchangeMode { get; private set; }
    }
}
