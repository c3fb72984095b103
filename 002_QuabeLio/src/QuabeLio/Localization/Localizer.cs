using System.Resources;

namespace QuabeLio.Localization
{
    /// <summary>Texts by key from the add-in's one (English) string resource, Localizer.resx.</summary>
    public static class Localizer
    {
        private static readonly ResourceManager Resources = new ResourceManager(typeof(Localizer));

        /// <summary>The text for the key; the key itself when the resource has none.</summary>
        public static string Localize(string key)
        {
            return Resources.GetString(key) ?? key;
        }
    }
}
