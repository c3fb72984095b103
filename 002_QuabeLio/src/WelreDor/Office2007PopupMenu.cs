/*
 * Wraps a VSTO RibbonMenu as IOutlookPopupMenu so callers can fill it with submenus and buttons
 * built by the ribbon factory. The ribbon's ItemsLoading event is forwarded as Loading, with this
 * wrapper as sender. Submenus are created Dynamic and wrapped in new instances of this class, and
 * buttons are wrapped in Office2007PopupMenuItem. Disposal is tracked from the menu's Disposed
 * event, and Dispose does nothing.
 */
using System;
using System.Drawing;
using Microsoft.Office.Tools.Ribbon;
using QuabeLio;

namespace WelreDor
{
    class Office2007PopupMenu : IOutlookPopupMenu
    {
        /// <summary>
        /// Private and imageless; AddSubMenu uses it to wrap the submenus it creates.
        /// </summary>
        private Office2007PopupMenu(RibbonMenu menu) : this(menu, null)
        {
        }

        public Office2007PopupMenu(RibbonMenu menu, Image image)
        {
            if (menu == null) throw new ArgumentNullException("menu");
            _menu = menu;
            _menu.Disposed += _menu_Disposed;
            // ShowImage is turned on only when an image is given; without one, the menu's current
            // image settings stay as they are.
            if (image != null)
            {
                _menu.Image = image;
                _menu.ShowImage = true;
            }
            _menu.ItemsLoading += _menu_ItemsLoading;
        }
        private readonly RibbonMenu _menu;
        private bool _isDisposed;

        void _menu_ItemsLoading(object sender, RibbonControlEventArgs e)
        {
            // Does nothing when Loading has no subscribers.
            Loading?.Invoke(this, EventArgs.Empty);
        }

        void _menu_Disposed(object sender, EventArgs e)
        {
            _isDisposed = true;
        }

        public event EventHandler Loading;

        public string Name
        {
            get { TestDisposed(); return _menu.Name; }
            set { TestDisposed(); _menu.Name = value; }
        }

        public string Label
        {
            get { TestDisposed(); return _menu.Label; }
            set { TestDisposed(); _menu.Label = value; }
        }

        public bool Enabled
        {
            get { TestDisposed(); return _menu.Enabled; }
            set { TestDisposed(); _menu.Enabled = value; }
        }

        public bool Visible
        {
            get { TestDisposed(); return _menu.Visible; }
            set { TestDisposed(); _menu.Visible = value; }
        }

        public IOutlookPopupMenu AddSubMenu(string caption)
        {
            TestDisposed();
            var ribbonMenu = Globals.Factory.GetRibbonFactory().CreateRibbonMenu();
            ribbonMenu.Label = caption ?? "";
            // Dynamic lets the submenu's items change at run time, which AddMenuItem and Clear on
            // the returned wrapper depend on.
            ribbonMenu.Dynamic = true;
            _menu.Items.Add(ribbonMenu);
            // The new menu is already in this menu's Items; the wrapper returned only gives access
            // to it.
            return new Office2007PopupMenu(ribbonMenu);
        }

        public IOutlookPopupMenuItem AddMenuItem(string id, string caption)
        {
            TestDisposed();
            // Checked after TestDisposed, so a disposed menu throws ObjectDisposedException even
            // when id is null.
            if (id == null) throw new ArgumentNullException("id");
            var ribbonButton = Globals.Factory.GetRibbonFactory().CreateRibbonButton();
            // The id becomes the button's Name, which the item wrapper exposes as its Id.
            ribbonButton.Name = id;
            ribbonButton.Label = caption ?? "";
            _menu.Items.Add(ribbonButton);
          
            return new Office2007PopupMenuItem(ribbonButton);
        }

        public void Clear()
        {
            TestDisposed();
            // Removes every item, submenus included.
            _menu.Items.Clear();
        }
        private void TestDisposed()
        {
            if (_isDisposed) throw new ObjectDisposedException(GetType().Name);
        }

        #region IDisposable Implementation

        public void Dispose()
        {
            //Do not dispose here, otherwise user will not be able to show regions pane after determining configuration errors.
        }
        #endregion
    }
}
