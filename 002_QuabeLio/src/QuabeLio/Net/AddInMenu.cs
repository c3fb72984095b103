/*
 * Builds the menu's eight entries in a fixed order and exposes each one as a property, so other
 * code can show, hide, enable or wire it. Every id is MenuId, a dot and a short name.
 */
using QuabeLio.Localization;

namespace QuabeLio.Net
{
    /// <summary>
    /// The add-in's popup in the explorer's menu bar. Until the modules say otherwise (after the first connect attempt),
    /// only Connect and About are shown, as the modules show them while not connected.
    /// </summary>
    public class AddInMenu
    {
        public const string MenuId = "TallerelBookingMenu";
        public const string MenuCaption = "Tallerel Booking";

        public AddInMenu(OutlookMenu menu)
        {
            // Only this caption comes from the resource file; the other seven captions are fixed
            // English strings.
            ConnectItem = Add(menu, "Connect", Buttons.ConnectToTallerelBooking.Localize(), true);
            // These six entries start hidden, and this class never changes Visible again after
            // construction.
            LoginMenuItem = Add(menu, "Login", "Log in...", false);
            CreateAccountMenuItem = Add(menu, "CreateAccount", "Create account...", false);
            SettingsMenuItem = Add(menu, "Settings", "Settings...", false);
            WebMenuItem = Add(menu, "Web", "Open Tallerel Booking on the web", false);
            SynchronizeMenuItem = Add(menu, "Synchronize", "Synchronize calendar...", false);
            ImportantMessageMenuItem = Add(menu, "ImportantMessage", "Important message", false);
            AboutMenuItem = Add(menu, "About", "About Tallerel Booking...", true);
        }

        public OutlookMenuItem AboutMenuItem { get; private set; }
        public OutlookMenuItem ConnectItem { get; private set; }
        public OutlookMenuItem CreateAccountMenuItem { get; private set; }
        public OutlookMenuItem ImportantMessageMenuItem { get; private set; }
        public OutlookMenuItem LoginMenuItem { get; private set; }
        public OutlookMenuItem SettingsMenuItem { get; private set; }
        public OutlookMenuItem SynchronizeMenuItem { get; private set; }
        public OutlookMenuItem WebMenuItem { get; private set; }

        /// <summary>
        /// The item id is composed here; for example, Add(menu, "Web", ...) creates the item
        /// "TallerelBookingMenu.Web" with the given caption and visibility.
        /// </summary>
        private static OutlookMenuItem Add(OutlookMenu menu, string id, string caption, bool visible)
        {
            var item = menu.AddItem(MenuId + "." + id, caption);
            item.Visible = visible;
            return item;
        }
    }
}
