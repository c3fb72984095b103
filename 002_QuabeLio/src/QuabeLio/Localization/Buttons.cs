namespace QuabeLio.Localization
{
    /// <summary>Keys of the localized button captions (see Localizer.resx).</summary>
    public static class Buttons
    {
        public static string ConnectingToTallerelBooking { get { return "ConnectingToTallerelBooking"; } }
        public static string ConnectToTallerelBooking { get { return "ConnectToTallerelBooking"; } }
    }
}
