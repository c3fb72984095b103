/*
 * Presents several Outlook buttons as one button. Each property setter writes the value to all of
 * them, each getter reads the first, and a click on any of them is raised as this object's Click.
 * Dispose disposes every wrapped button.
 */
using System;
using System.Drawing;
using System.Linq;

namespace QuabeLio.UI
{
    internal class SynchronizedButtons : IOutlookButton
    {
        public event EventHandler Click;

        private readonly System.Collections.Generic.List<IOutlookButton> _buttons = new System.Collections.Generic.List<IOutlookButton>();

        public SynchronizedButtons(params IOutlookButton[] buttons)
        {
            if(buttons == null)
                throw new System.ArgumentNullException("buttons");
            _buttons.AddRange(buttons);
            // Forwarding handlers are attached once, here; they pass this composite as sender and
            // keep the original event args.
            _buttons.ForEach(x => x.Click += (sender, args) => Click?.Invoke(this, args));
        }

        #region IOutlookButton Members

        public string ToolTip
        {
            // Getters rely on at least one wrapped button; on an empty list First() throws
            // InvalidOperationException.
            get { return _buttons.First().ToolTip;}
            set { _buttons.ForEach(x => x.ToolTip = value); }
        }

        public Image Image
        {
            get { return _buttons.First().Image; }
            // The same Image instance is handed to every wrapped button.
            set { _buttons.ForEach(x => x.Image = value); }
        }

        public bool ShowImage
        {
            get { return _buttons.First().ShowImage; }
            set { _buttons.ForEach(x => x.ShowImage = value); }
        }
        #endregion

        #region IOutlookControl Members
        public string Name
        {
            get { return _buttons.First().Name; }
            set { _buttons.ForEach(x => x.Name = value); }
        }

        public string Label
        {
            get { return _buttons.First().Label; }
            set { _buttons.ForEach(x => x.Label = value); }
        }

        public bool Visible
        {
            get { return _buttons.First().Visible; }
            set { _buttons.ForEach(x => x.Visible = value); }
        }

        public bool Enabled
        {
            get { return _buttons.First().Enabled; }
            set { _buttons.ForEach(x => x.Enabled = value); }
        }
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            _buttons.ForEach(x => x.Dispose());
        }
        #endregion
    }
}
