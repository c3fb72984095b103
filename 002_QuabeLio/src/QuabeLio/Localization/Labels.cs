/*
 * Each property returns its own name as a key for Localize; an unknown key comes back unchanged
 * from Localizer, so a typo shows up as raw text.
 */
namespace QuabeLio.Localization
{
    /// <summary>Keys of the localized labels (see Localizer.resx).</summary>
    public static class Labels
    {
        public static string Analyzed { get { return "Analyzed"; } }
        public static string ProcessingHeader { get { return "ProcessingHeader"; } }
        public static string RoomsAndResources { get { return "RoomsAndResources"; } }
        public static string Synchronization { get { return "Synchronization"; } }
    }
}
