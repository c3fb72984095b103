/*
 * Shows two modal windows for the booking site: a password prompt that stores its answer in the
 * session's settings under the current profile's distinguished name, and a WebBrowser window that
 * opens a scenario's start page. The browser window sends the session's cookies and any form data
 * with its first request. It then checks every finished page for a CompletionData element; the
 * first one found is handed to the scenario, and the window closes.
 */
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;
using QuabeLio.Net;

namespace QuabeLio.Web
{
    /// <summary>
    /// Windows hosting the booking site's pages. (Mono has no engine for the WebBrowser: the page stays empty there.)
    /// </summary>
    public static class BrowserDialog
    {
        /// <summary>
        /// Asks for the password of the profile's user and stores it (encrypted) for Connectivity.Authenticate.
        /// </summary>
        public static void ShowLoginDialog(ITallerelHttpSession session)
        {
            var distinguishedName = OutlookContext.Current.CurrentProfile.UserDistinguishedName;
            using (var form = new Form { Text = "Tallerel Booking", FormBorderStyle = FormBorderStyle.FixedDialog, MaximizeBox = false, MinimizeBox = false,
                                         StartPosition = FormStartPosition.CenterScreen, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink })
            {
                var password = new TextBox { UseSystemPasswordChar = true, Width = 320 };
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
                var layout = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(10) };
                layout.Controls.Add(new Label { Text = "Password for " + distinguishedName, AutoSize = true });
                layout.Controls.Add(password);
                layout.Controls.Add(ok);
                layout.Controls.Add(cancel);
                form.Controls.Add(layout);
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                // Only OK stores the text, and an empty text is stored as it is; Cancel or closing
                // the window leaves the stored password unchanged.
                if (form.ShowDialog() == DialogResult.OK) session.Settings.SetPasswordForDistinguishedName(distinguishedName, password.Text);
            }
        }

        /// <summary>
        /// Opens the scenario's start page with the session's cookies; when a page carries CompletionData the
        /// workflow has ended: the scenario gets it and the window closes.
        /// </summary>
        public static void Show(BrowserScenario scenario)
        {
            using (var form = new Form { Text = "Tallerel Booking", Width = 900, Height = 700, StartPosition = FormStartPosition.CenterScreen })
            using (var browser = new WebBrowser { Dock = DockStyle.Fill, ScriptErrorsSuppressed = true })
            {
                form.Controls.Add(browser);
                browser.DocumentCompleted += delegate
                {
                    // DocumentCompleted can fire for every page and frame. A page without the
                    // element leaves the window open, so the user can keep working through the
                    // workflow.
                    var completionData = browser.Document == null ? null : browser.Document.GetElementById("CompletionData");
                    if (completionData == null) return;
                    scenario.Complete(completionData.GetAttribute("value"));
                    form.Close();
                };
                var postData = scenario.PostData == null ? null : Encoding.UTF8.GetBytes(scenario.PostData);
                // Navigation starts when the window loads. Non-null post data makes the first
                // request a POST that carries the headers built by GetHeaders.
                form.Load += delegate { browser.Navigate(scenario.StartUri, null, postData, GetHeaders(scenario)); };
                form.ShowDialog();
            }
        }

        /// <summary>
        /// Builds extra request headers as lines ending in CRLF. For example, cookies a=1 and b=2
        /// with form data give "Cookie: a=1; b=2\r\nContent-Type:
        /// application/x-www-form-urlencoded\r\n". With no cookies and no form data, the result is
        /// empty.
        /// </summary>
        static string GetHeaders(BrowserScenario scenario)
        {
            var cookies = string.Join("; ", scenario.Session.Cookies.Cast<Cookie>().Select(c => c.Name + "=" + c.Value));
            var headers = cookies == "" ? "" : "Cookie: " + cookies + "\r\n";
            return scenario.PostData == null ? headers : headers + "Content-Type: application/x-www-form-urlencoded\r\n";
        }
    }
}
