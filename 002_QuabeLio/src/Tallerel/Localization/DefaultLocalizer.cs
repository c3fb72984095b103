/*
 * Implements ILocalizer; its constructor ignores both the provider and the culture.
 */
using System.Globalization;

namespace Tallerel.Localization
{
    public class DefaultLocalizer : ILocalizer
    {
        public DefaultLocalizer(DefaultLocalizationResourceProvider provider, CultureInfo culture) { }
    }
}
