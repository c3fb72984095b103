using System;
using QuabeLio.Booking;
using QuabeLio.Localization;
using QuabeLio.Services;
using Tallerel;

namespace QuabeLio.UI
{
    /// <summary>
    /// A popup menu filled by its render action each time it is about to open, so its items reflect the
    /// server's answer at that moment; when rendering fails the menu shows one disabled line saying so.
    /// </summary>
    public class LazyPopupMenu : IOutlookPopupMenu
    {
        readonly IOutlookPopupMenu _menu;
        readonly Action<IOutlookPopupMenu> _render;

        public LazyPopupMenu(IOutlookPopupMenu menu, Action<IOutlookPopupMenu> render)
        {
            _menu = menu;
            _render = render;
            _menu.Loading += Menu_Loading;
        }

        public event EventHandler Loading;

        void Menu_Loading(object sender, EventArgs e)
        {
            _menu.Clear();
            try
            {
                _render(_menu);
            }
            catch (Exception ex)
            {
                Log.Error(RibbonLogEvents.MenuNotFilled, "Could not fill the menu " + _menu.Name, ex);
                _menu.Clear();
                _menu.AddMenuItem(_menu.Name + "Error", Messages.CouldNotConnectToServer.Localize()).Enabled = false;
            }
            Loading?.Invoke(this, e);
        }

        public string Name { get { return _menu.Name; } set { _menu.Name = value; } }
        public string Label { get { return _menu.Label; } set { _menu.Label = value; } }
        public bool Enabled { get { return _menu.Enabled; } set { _menu.Enabled = value; } }
        public bool Visible { get { return _menu.Visible; } set { _menu.Visible = value; } }
        public IOutlookPopupMenuItem AddMenuItem(string id, string caption) { return _menu.AddMenuItem(id, caption); }
        public IOutlookPopupMenu AddSubMenu(string caption) { return _menu.AddSubMenu(caption); }
        public void Clear() { _menu.Clear(); }
        public void Dispose() { _menu.Dispose(); }
    }
}
