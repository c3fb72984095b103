/*
 * Wires the About menu item to a dialog that shows the add-in version and connection state, then
 * acts on the command chosen when the dialog closes. One command builds a support email holding
 * environment info, a file listing and the versions of loaded assemblies. The other asks the
 * updater to download an update. Connectivity is cached in a field whenever it changes, so the
 * dialog can be built without a fresh query. Update results arrive through the updater event
 * subscribed in the constructor and are shown as notifications.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Microsoft.Office.Interop.Outlook;
using QuabeLio.Booking;
using QuabeLio.Localization;
using QuabeLio.Net;
using QuabeLio.UI;
using Exception = System.Exception;
using Outlook = Microsoft.Office.Interop.Outlook;


namespace QuabeLio.Modules
{
	public class AboutModule : TallerelAddInModule<ThisAddIn>
	{
		private readonly AddInUpdater _updater;
		/// <summary>
		/// Set only by OnConnectivityChanged, so it stays false until the first connectivity
		/// notification arrives.
		/// </summary>
		private bool _isConnectedToService;

		public AboutModule(ITallerelHttpSession session, AddInUpdater updater) : base(session)
		{
			_updater = updater;
			_updater.UpdateResult += HandleUpdateResult;
		}

		protected override InitializationResult DoInitialization()
		{
			Menu.AboutMenuItem.Click += AboutMenuItem_Click;
			Menu.AboutMenuItem.Enabled = true;
			return InitializationResult.OK;
		}

		protected override void OnConnectivityChanged() { _isConnectedToService = Connectivity.IsConnected; }

		private void AboutMenuItem_Click(object sender, EventArgs e)
		{
			using(var about = new AboutDialog(Context.AddInInfo.AssemblyVersion.ToString(), _isConnectedToService))
			{
				about.Icon = Images.TallerelIcon;
				about.ShowDialog();
				// ShowDialog is modal, so OnCloseCommand is read only after the user closes the
				// dialog; any other command does nothing.
				switch(about.OnCloseCommand)
				{
					case UI.Command.SEND_LOGFILES_TO_SUPPORT:	SendLogFiles(); break;
					case UI.Command.DOWNLOAD_UPDATE:			_updater.DownloadUpdate(); break;
				}
			}
		}

		private void HandleUpdateResult(object sender, AddInUpdateEventArgs e)
		{
			// Every status other than UpdateAvailable is reported as no new version.
			if(e.Status == AddInUpdateEventArgs.UpdateAvailable) { Notifier.Information(Localizer.Localize(Booking.Messages.NewVersionAvailable)); }
			else { Notifier.Information(Localizer.Localize(Booking.Messages.NoVersionAvailable)); }
		}

		private void SendLogFiles()
		{
			var logfilesFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Tallerel";
			SendLogFilesToSupport(logfilesFolder);
		}

		private void SendLogFilesToSupport(string path)
		{
			var sb = new StringBuilder();
			sb.AppendLine("Addin information:");
			sb.AppendLine("-----------------");
			sb.AppendLine(Context.GetEnvironmentDebugInfo());
			sb.AppendLine();
			sb.AppendLine("Files:");
			sb.AppendLine("-----------------");
			// GetFiles is not recursive, so only files directly in the folder are listed; if the
			// folder is missing, the exception is not caught here.
			foreach(var file in new DirectoryInfo(path).GetFiles())
			{
				// Files with the .dat extension are left out of this size listing.
				if(System.IO.Path.GetExtension(file.Name) != ".dat")
				{
					sb.AppendLine($"{file.Name}: {file.Length} bytes");
				}
			}

			sb.AppendLine();
			sb.AppendLine("Loaded assemblies:");
			sb.AppendLine("-----------------");
			foreach(var assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				// Reading the version from assembly.Location can throw for assemblies with no
				// usable file path; the empty catch skips those so the rest are still reported.
				try
				{
					sb.Append(FileVersionInfo.GetVersionInfo(assembly.Location).ToString());
					sb.AppendLine($"Assembly Version: {assembly.GetName().Version}");
					sb.AppendLine();
				}
				catch(Exception) { }
			}

			CreateEmailItem("Log files and version info.", "support@vendor.example", sb.ToString(), path);
		}

		private void CreateEmailItem(string subjectEmail, string toEmail, string bodyEmail, string path)
		{
			Microsoft.Office.Interop.Outlook.Application oApp = new Microsoft.Office.Interop.Outlook.Application();

			Microsoft.Office.Interop.Outlook.MailItem oMsg = (Microsoft.Office.Interop.Outlook.MailItem)oApp.CreateItem(Outlook.OlItemType.olMailItem);

			oMsg.To = toEmail;
			oMsg.Subject = subjectEmail;
			oMsg.BodyFormat = OlBodyFormat.olFormatPlain;
			oMsg.Body = bodyEmail;

			var zipfile = new Tallerel.IO.ZipFile();
			// The archive is written into the same folder it reads from, with the .dat pattern
			// passed as its filter.
			zipfile.ZipFiles("AppData.zip", path, "\\.dat$");
			var attachmentFileName = System.IO.Path.Combine(path, "AppData.zip");

			// The attachment is added only if the zip file was actually created.
			if(System.IO.File.Exists(attachmentFileName))
				oMsg.Attachments.Add(attachmentFileName, Microsoft.Office.Interop.Outlook.OlAttachmentType.olByValue, 1, "AppData.zip");

			((Microsoft.Office.Interop.Outlook._MailItem)oMsg).Send();
			// Runs only after Send returns, so if Send throws, the zip file remains in the folder.
			System.IO.File.Delete(attachmentFileName);
		}

	}
}
