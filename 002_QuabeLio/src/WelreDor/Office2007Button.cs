/*
 * Adapts a VSTO RibbonButton to IOutlookButton. Each property forwards to the wrapped button after
 * checking that it has not been disposed. The ribbon Click is re-raised as a plain EventHandler
 * with this wrapper as sender. The disposed state comes only from the ribbon button's own Disposed
 * event, because the wrapper's Dispose does nothing.
 */
using System;
using System.Drawing;
using Microsoft.Office.Tools.Ribbon;
using QuabeLio;

namespace WelreDor
{
    class Office2007Button : IOutlookButton
    {
        #region Fields
        private readonly RibbonButton _button;
        /// <summary>
        /// Set only by the Disposed handler; from then on every property access throws
        /// ObjectDisposedException.
        /// </summary>
        private bool isDisposed;
        #endregion

        #region Constructor
        public Office2007Button(RibbonButton button) : this(button, null)
        {
        }
        
        public Office2007Button(RibbonButton button, Image image)
        {
            if (button == null) throw new ArgumentNullException("button");
            _button = button;
            // The image is set only when one is given, so otherwise the button keeps whatever
            // image it already has.
            if (image != null) _button.Image = image;
            _button.Disposed += _button_Disposed;
            _button.Click += HandleButtonClicked;
        }

        #endregion

        #region Properties
        public string Name
        {
            get { TestDisposed(); return _button.Name; }
            set { TestDisposed(); _button.Name = value; }
        }

        private void TestDisposed()
        {
            if (isDisposed) throw new ObjectDisposedException(GetType().Name);
        }

        public string Label
        {
            get { TestDisposed(); return _button.Label; }
            set { TestDisposed(); _button.Label = value; }
        }

        public bool Visible
        {
            get { TestDisposed(); return _button.Visible; }
            set { TestDisposed(); _button.Visible = value; }
        }

        public bool Enabled
        {
            get { TestDisposed(); return _button.Enabled; }
            set { TestDisposed(); _button.Enabled = value; }
        }

        public string ToolTip
        {
            // ToolTip reads and writes the ribbon's SuperTip.
            get { TestDisposed(); return _button.SuperTip; }
            set { TestDisposed(); _button.SuperTip = value; }
        }

        public Image Image
        {
            get { TestDisposed(); return _button.Image; }
            set { TestDisposed(); _button.Image = value; }
        }

        public bool ShowImage
        {
            get { TestDisposed(); return _button.ShowImage; }
            set { TestDisposed(); _button.ShowImage = value; }
        }

        #endregion

        #region Events
        public event EventHandler Click;
        #endregion

        #region Event Handlers
        void _button_Disposed(object sender, EventArgs e)
        {
            isDisposed = true;
        }

        void HandleButtonClicked(object sender, RibbonControlEventArgs e)
        {
            // The handler is copied to a local so that an unsubscribe between the null check and
            // the call cannot leave it null.
            var handler = Click;
            if (handler != null) handler(this, EventArgs.Empty);
        }
        #endregion

        #region IDisposable Implementation

        /// <summary>
        /// Calling this does not mark the wrapper disposed; only the ribbon button's Disposed event
        /// does that.
        /// </summary>
        public void Dispose()
        {
            //Do not dispose here, otherwise user will not be able to show regions pane after determining configuration errors.
        }
        #endregion
    }
}
