/*
 * Shows modal error or information message boxes under one fixed caption; each call blocks the
 * calling thread until the user presses OK.
 */
using System.Windows.Forms;

namespace QuabeLio.Booking
{
    /// <summary>Tells the user something in a message box.</summary>
    public static class Notifier
    {
        private const string Caption = "Tallerel Booking";

        public static void Error(string message)
        {
            MessageBox.Show(message, Caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void Information(string message)
        {
            MessageBox.Show(message, Caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
