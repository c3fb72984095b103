/*
 * A fixed-size modal about box with two status labels and three buttons. Each button records its
 * command in OnCloseCommand and closes the dialog with OK.
 */
using System.Drawing;
using System.Windows.Forms;

namespace QuabeLio.UI
{
    /// <summary>
    /// Shows the add-in's version and connection state; <see cref="OnCloseCommand"/> tells which button closed it.
    /// </summary>
    public class AboutDialog : Form
    {
        public AboutDialog(string version, bool isConnectedToService)
        {
            Text = "About Tallerel Booking";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(396, 110);
            Controls.Add(new Label { Text = "Version: " + version, Location = new Point(12, 12), AutoSize = true });
            Controls.Add(new Label { Text = isConnectedToService ? "Connected" : "Not connected", Location = new Point(12, 36), AutoSize = true });
            AddButton("Send log files to support", Command.SEND_LOGFILES_TO_SUPPORT, 12, 160);
            // Checking for an update needs the server.
            AddButton("Download update", Command.DOWNLOAD_UPDATE, 178, 120).Enabled = isConnectedToService;
            // Escape clicks Close, so OnCloseCommand becomes CLOSE. Closing from the title bar
            // leaves the default CLOSE, the enum's first value.
            CancelButton = AddButton("Close", Command.CLOSE, 304, 84);
        }

        public Command OnCloseCommand { get; private set; }

        private Button AddButton(string text, Command command, int left, int width)
        {
            // All buttons share the row at y = 70 and differ only in left edge and width.
            var button = new Button { Text = text, Location = new Point(left, 70), Size = new Size(width, 28) };
            button.Click += (sender, e) => { OnCloseCommand = command; DialogResult = DialogResult.OK; };
            Controls.Add(button);
            return button;
        }
    }
}
