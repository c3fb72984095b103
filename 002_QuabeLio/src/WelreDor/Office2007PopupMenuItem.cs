/*
 * Wraps a RibbonButton added to a popup menu as IOutlookPopupMenuItem. It exposes the button's
 * Name as a read-only Id and its Enabled flag, and re-raises Click with the wrapper as sender. Any
 * access after the ribbon button raises Disposed throws ObjectDisposedException; Dispose itself
 * does nothing.
 */
using System;
using Microsoft.Office.Tools.Ribbon;
using QuabeLio;

namespace WelreDor
{
    class Office2007PopupMenuItem : IOutlookPopupMenuItem
    {
        private readonly RibbonButton _button;
        private bool _isDisposed;

        public Office2007PopupMenuItem(RibbonButton button)
        {
            if (button == null) throw new ArgumentNullException("button");
            _button = button;
            _button.Disposed += _button_Disposed;
            _button.Click += HandleButtonClicked;
        }
        #region Properties
        public string Id
        {
            // Returns the button Name that Office2007PopupMenu.AddMenuItem set from its id
            // argument.
            get { TestDisposed(); return _button.Name; }
        }

        public bool Enabled
        {
            get { TestDisposed(); return _button.Enabled; }
            set { TestDisposed(); _button.Enabled = value; }
        }

        #endregion        

        #region Events

        public event EventHandler Click;

        #endregion

        #region IDisposable Implementation
        private void TestDisposed()
        {
            if (_isDisposed) throw new ObjectDisposedException(GetType().Name);
        }

        public void Dispose()
        {
            //no-op
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// This is the only place that marks the item disposed.
        /// </summary>
        void _button_Disposed(object sender, EventArgs e)
        {
            _isDisposed = true;
        }

        void HandleButtonClicked(object sender, RibbonControlEventArgs e)
        {
            // The handler is copied to a local so that a concurrent unsubscribe cannot leave it
            // null between the check and the call.
            var handler = Click;
            if (handler != null) handler(this, EventArgs.Empty);
        }
        #endregion
    }
}
