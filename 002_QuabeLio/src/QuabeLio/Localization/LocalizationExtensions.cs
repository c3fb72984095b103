namespace QuabeLio.Localization
{
    public static class LocalizationExtensions
    {
        /// <summary>The text for the key, formatted with the arguments when there are any.</summary>
        public static string Localize(this string key, params object[] args)
        {
            var text = Localizer.Localize(key);
            return args.Length == 0 ? text : string.Format(text, args);
        }
    }
}
