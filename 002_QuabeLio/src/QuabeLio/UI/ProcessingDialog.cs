using System;
using System.Drawing;
using System.Windows.Forms;
using Tallerel;

namespace QuabeLio.UI
{
    /// <summary>
    /// Runs its work once it is shown and closes when the work is done; the work reports through StatusMessage and
    /// looks at HasBeenCancelled (set by the Cancel button when Cancellable). A failure is logged and shown.
    /// </summary>
    public class ProcessingDialog : Form
    {
        private readonly Action<ProcessingDialog> _work;
        private readonly Label _status = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };
        private readonly Button _cancel = new Button { Text = "Cancel", Dock = DockStyle.Bottom };
        private bool _failed;

        public ProcessingDialog(Action<ProcessingDialog> work)
        {
            _work = work;
            ClientSize = new Size(360, 120);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            Controls.Add(_status);
            Controls.Add(_cancel);
            _cancel.Click += (s, e) => { if (_failed) Close(); else HasBeenCancelled = true; };
            Shown += (s, e) => Run();
        }

        public bool Cancellable
        {
            get { return _cancel.Visible; }
            set { _cancel.Visible = value; }
        }

        public bool HasBeenCancelled { get; private set; }

        public string StatusMessage
        {
            get { return _status.Text; }
            set { _status.Text = value; _status.Refresh(); }
        }

        private void Run()
        {
            try
            {
                _work(this);
                Close();
            }
            catch (Exception e)
            {
                Log.Error(OutlookAddInLogEvents.BackgroundTaskFailed, "Processing failed: " + Text, e);
                _failed = true;
                StatusMessage = e.Message;
                _cancel.Text = "Close";
                _cancel.Visible = true;
            }
        }
    }
}
