/*
 * Combines several Outlook popup menus, or several menu items, into one object that acts as a
 * single instance. Setters, Clear and Dispose are passed on to every wrapped object, while getters
 * read from the first one. Click or Loading events from any wrapped member are raised again with
 * the composite as sender. AddMenuItem and AddSubMenu call through on every menu and wrap the
 * results in new composites, so nested menus stay in step.
 */
using System;
using System.Linq;

namespace QuabeLio.UI
{
    internal class SynchronizedPopupMenuItem : IOutlookPopupMenuItem
    {
        public event EventHandler Click;

        private readonly System.Collections.Generic.List<IOutlookPopupMenuItem> _menuItems =
            new System.Collections.Generic.List<IOutlookPopupMenuItem>();

        #region IOutlookPopupMenu Members
        public string Id
        {
            // The first wrapped item's Id stands for all of them; with no wrapped items, First()
            // throws InvalidOperationException.
            get { return _menuItems.First().Id; }
        }

        public bool Enabled
        {
            get { return _menuItems.First().Enabled; }
            set { _menuItems.ForEach(x => x.Enabled = value); }
        }
        #endregion

        public SynchronizedPopupMenuItem(params IOutlookPopupMenuItem[] menuItems)
        {
            // Only a null array is rejected; an empty one is accepted, and the getters then throw.
            if(menuItems == null)
                throw new System.ArgumentNullException();
            _menuItems.AddRange(menuItems);
            // Each wrapped item's click is forwarded with this composite as sender, keeping the
            // original event args, so subscribers see a single source.
            _menuItems.ForEach(x => x.Click += (sender, args) => Click?.Invoke(this, args));
        }

        #region IDisposable Members

        public void Dispose()
        {
            _menuItems.ForEach(x => x.Dispose());
        }
        #endregion
    }

    internal class SynchronizedPopupMenus : IOutlookPopupMenu
    {
        public event EventHandler Loading;

        private readonly System.Collections.Generic.List<IOutlookPopupMenu> _menus = new System.Collections.Generic.List<IOutlookPopupMenu>();

        public SynchronizedPopupMenus(params IOutlookPopupMenu[] menus)
        {
            if(menus == null)
                throw new System.ArgumentNullException("menus");
            _menus.AddRange(menus);
            _menus.ForEach(x => x.Loading += (sender, args) => Loading?.Invoke(this, args));
        }

        #region IOutlookControl Members
        public string Name
        {
            get { return _menus.First().Name; }
            set { _menus.ForEach(x => x.Name = value); }
        }

        public string Label
        {
            get { return _menus.First().Label; }
            set { _menus.ForEach(x => x.Label = value); }
        }

        public bool Visible
        {
            get { return _menus.First().Visible; }
            set { _menus.ForEach(x => x.Visible = value); }
        }

        public bool Enabled
        {
            get { return _menus.First().Enabled; }
            set { _menus.ForEach(x => x.Enabled = value); }
        }

        public IOutlookPopupMenuItem AddMenuItem(string id, string caption)
        {
            // Example: with two wrapped menus, adding item x creates one item in each and returns
            // a single composite that enables, disables and clicks as one.
            return new SynchronizedPopupMenuItem(_menus.Select(x => x.AddMenuItem(id, caption)).ToArray());
        }

        public IOutlookPopupMenu AddSubMenu(string caption)
        {
            // Submenus are composed the same way, so items added to the returned composite appear
            // in every parent menu.
            return new SynchronizedPopupMenus(_menus.Select(x => x.AddSubMenu(caption)).ToArray());
        }

        public void Clear()
        {
            _menus.ForEach(x => x.Clear());
        }
        #endregion


        #region IDisposable Members

        public void Dispose()
        {
            _menus.ForEach(x => x.Dispose());
        }
        #endregion
    }
}
