using System.ComponentModel;
using System.Configuration;
using System.Globalization;

namespace Tallerel.Configuration
{
    public static class AppConfiguration
    {
        /// <summary>The appSetting converted to T, or the default when the configuration does not set it.</summary>
        public static T GetSetting<T>(string key, T defaultValue)
        {
            var value = ConfigurationManager.AppSettings[key];
            if (string.IsNullOrEmpty(value))
                return defaultValue;
            return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromString(null, CultureInfo.InvariantCulture, value);
        }
    }
}
