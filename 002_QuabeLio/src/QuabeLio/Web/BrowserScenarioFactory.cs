/*
 * Builds two site workflows. Account creation posts the name, the email and the current Outlook
 * profile's distinguished name to the Create page. The settings workflow opens its page without
 * form data.
 */
using System.Collections.Generic;
using QuabeLio.Net;

namespace QuabeLio.Web
{
    public static class BrowserScenarioFactory
    {
        public static BrowserScenario CreateUserScenario(ITallerelHttpSession session, string name, string email)
        {
            return new BrowserScenario(session, "Booking.NET/Account.mvc/Create", new Dictionary<string, string>
            {
                { "name", name }, { "email", email }, { "distinguishedName", OutlookContext.Current.CurrentProfile.UserDistinguishedName }
            });
        }

        public static BrowserScenario SettingsBrowserScenario(ITallerelHttpSession session)
        {
            return new BrowserScenario(session, "Booking.NET/Account.mvc/Settings");
        }
    }
}
