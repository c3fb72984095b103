/*
 * Builds the host's menus; AddInRunner asks it for the add-in's explorer menu.
 */
namespace QuabeLio
{
    public abstract class OutlookUIFactory
    {
        public abstract OutlookMenu CreateMenu(string id, string caption);
    }
}
