/*
 * Stores the add-in's server credentials, site URL and per-account passwords in the user-scoped
 * Properties.Settings, encrypting passwords through TallerelEncryption. On construction it first
 * moves an old settings folder from the roaming-and-local profile to the roaming one if no roaming
 * file exists yet. It then calls Upgrade if there is still no roaming file, and finally reads
 * SiteUrl from the exe-level config; any failure along the way is logged rather than thrown.
 * Per-account passwords live in the Profiles collection as "name/pw=encrypted" strings, matched by
 * a case-insensitive prefix. The three server setters save only when the value actually changes.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using Tallerel;
using Tallerel.Cryptography;

namespace QuabeLio
{
    class ApplicationSettingsProvider : IApplicationSettings
    {
        /// <summary>
        /// Static, so every instance shares one settings object, and each Save writes all of its
        /// values at once.
        /// </summary>
        static readonly QuabeLio.Properties.Settings settings = new QuabeLio.Properties.Settings();
        /// <summary>
        /// Separates the account name from the encrypted password in each profile entry, as in
        /// "CN=a/pw=XYZ".
        /// </summary>
        private const string PROFILE_PASSWORD_SEPARATOR = "/pw=";

        public ApplicationSettingsProvider()
        {
            //SiteUrl setting was recently change from application to user-level
            try
            {
                // Runs before the HasFile check so that, when a migrated folder already supplies
                // the roaming file, the check can see it and Upgrade is skipped.
                CopySettingsFromLocalProfileForBackwardsCompatibility();

                if (!ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoaming).HasFile)
                {
                    //upgrades user-scoped settings for newer versions, so the settings are successfully transfered to user profile (roaming or local depending on environment defaults).
                    //this is done only if the settings file does not already exist. see CopySettingsFromLocalProfileForBackwardsCompatibility
                    settings.Upgrade();
                }
                //last attempt - copy needed settings from none-level config.
                var appConfig = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                
                // If the section or the SiteUrl setting is missing, the lookup chain below throws
                // and the catch logs it, leaving SiteUrl null.
                if (appConfig.HasFile)
                {
                    var userSettings = (ClientSettingsSection)appConfig.SectionGroups["userSettings"].Sections["QuabeLio.Properties.Settings"];
                    // Reads the raw XML text of the value element from the exe-level file,
                    // bypassing the user-scoped settings object.
                    SiteUrl = userSettings.Settings.Get("SiteUrl").Value.ValueXml.InnerText;
                }
            }
            catch (Exception e)
            {
                // The constructor never throws; a failed step only leaves its settings unmigrated
                // or SiteUrl unset.
                Log.Error(UncategorizedLogEvents.Uncategorized_811, "Error upgrading user settings", e);
            }
        }


        /// <summary>
        /// Returns early if a roaming file already exists or the old folder is absent; otherwise it
        /// replaces the roaming folder with the old one, logging any error.
        /// </summary>
        static void CopySettingsFromLocalProfileForBackwardsCompatibility()
        {
            try
            {
                var roamingConfiguration =
                    ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoaming);
                if (roamingConfiguration.HasFile) return;

                var roamingAndLocalConfiguration =
                    ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);

                var oldSettingsPath = GetAddInConfigurationDirectoryPath(roamingAndLocalConfiguration);

                if (!Directory.Exists(oldSettingsPath)) return;

                var newSettingsPath = GetAddInConfigurationDirectoryPath(roamingConfiguration);
                Log.Info(UncategorizedLogEvents.Uncategorized_892, "Migrating settings from: " + oldSettingsPath + " to " + newSettingsPath);

                // Directory.Move fails when the destination exists, so any existing roaming folder
                // is deleted first, contents included.
                if (Directory.Exists(newSettingsPath)) Directory.Delete(newSettingsPath, true);

                Directory.Move(oldSettingsPath, newSettingsPath);
            }
            catch (Exception e)
            {
                Log.Error(UncategorizedLogEvents.Uncategorized_812, "Error replicating settings from local to roaming profile: " + e.ToAggregatedErrorMessage());
            }
        }

        static string GetAddInConfigurationDirectoryPath(Configuration configuration)
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(configuration.FilePath), @"..\"));
        }

        public string SiteUrl { get; set; }

        public string ServerUserName
        {
            get
            {
                return settings.ServerUserName;
            }
            set
            {
                // Compared with the current getter value; a null value is stored as an empty
                // string before saving.
                if (ServerUserName != value)
                {
                    settings.ServerUserName = value ?? "";
                    settings.Save();
                }
            }
        }

        public string ServerPassword
        {
            get
            {
                // A stored value that is blank or whitespace comes back as "" without being passed
                // to Decrypt.
                return Decrypt(settings.ServerPassword); 
            }
            set
            {
                // Compares plaintext with plaintext, because the getter decrypts; Encrypt stores
                // "" for a null or whitespace value.
                if (ServerPassword!=value)
                {
                    settings.ServerPassword = Encrypt(value);
                    settings.Save();
                }
            }
        }

        public string ServerDomain
        {
            get
            {
                return settings.ServerDomain;
            }
            set
            {
                if (ServerDomain!=value)
                {
                    settings.ServerDomain = value ?? "";
                    settings.Save();
                }
            }
        }

        public string GetPasswordForDistinguishedName(string distinguishedName)
        {
            string profileEntry = GetProfileForDistinguishedName(distinguishedName);
            // An account with no entry yields an empty string, the same result as a blank
            // password.
            if (profileEntry == null) return string.Empty;
            // Points just past the first separator; for "CN=a/pw=XYZ" the separator starts at 4,
            // so index is 8 and the substring is "XYZ".
            var index = profileEntry.IndexOf(PROFILE_PASSWORD_SEPARATOR) + PROFILE_PASSWORD_SEPARATOR.Length;
            var encryptedPassword = profileEntry.Substring(index);
            return Decrypt(encryptedPassword);
        }

        /// <summary>
        /// A null or whitespace password deletes the account's entry; any other password replaces
        /// it. Settings are saved in both cases.
        /// </summary>
        public void SetPasswordForDistinguishedName(string distinguishedName, string password)
        {
            if (distinguishedName == null) throw new ArgumentNullException("distinguishedName");

            //remove profile if password is being blanked.
            if (string.IsNullOrEmpty((password ?? "").Trim()))
            {
                RemoveProfileForDistinguishedName(distinguishedName);
            }
            else
            {
                var profileEntry = GetProfileForDistinguishedName(distinguishedName);
                // The old entry is removed before the new one is added, so the first-match lookup
                // cannot return a stale password.
                if (profileEntry != null) GetProfiles().Remove(profileEntry);
                profileEntry = distinguishedName + PROFILE_PASSWORD_SEPARATOR + Encrypt(password);
                GetProfiles().Add(profileEntry);
            }
            settings.Save(); 
        }

        /// <summary>
        /// Returns the first matching entry in collection order, or null when no entry matches.
        /// </summary>
        string GetProfileForDistinguishedName(string distinguishedName)
        {
            foreach (var profile in GetProfiles())
            {
                // Matches the name with its separator, case-insensitively, so a name that is a
                // prefix of another account's name does not match that account's entry.
                if (profile.StartsWith(distinguishedName + PROFILE_PASSWORD_SEPARATOR, StringComparison.InvariantCultureIgnoreCase))
                {
                    return profile;
                }
            }

            return null;
        }

        void RemoveProfileForDistinguishedName(string distinguishedName)
        {
            var entry = GetProfileForDistinguishedName(distinguishedName);
            if (entry != null) GetProfiles().Remove(entry);
        }

        StringCollection GetProfiles()
        {
            // Creates the collection on first use so that callers can add and remove entries
            // without checking for null.
            if (settings.Profiles == null) settings.Profiles = new StringCollection();
            return settings.Profiles;
        }

        string Encrypt(string value)
        {
            // Whitespace-only input is stored as ""; any other value is encrypted untrimmed.
            return (value ?? "").Trim() == "" ? "" : TallerelEncryption.Encrypt(value);
        }

        string Decrypt(string value)
        {
            return (value ?? "").Trim() == "" ? "" : TallerelEncryption.Decrypt(value);
        }
    }
}
