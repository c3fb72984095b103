/*
 * Connects the login, create-account, settings and open-in-web menu items to their actions. Their
 * visibility and enabled state follow connectivity, authentication and add-in suspension.
 * Connectivity changes and suspension both rerun UpdateButtonStates, so every menu rule lives in
 * that one method. Login and account creation open browser dialogs on the shared HTTP session,
 * then call Authenticate so the resulting session state is picked up.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using Tallerel;
using Tallerel.Interchange;
using QuabeLio.Booking;
using QuabeLio.Net;
using QuabeLio.UI;
using QuabeLio.Web;

namespace QuabeLio.Modules
{
	public class AccountModule : TallerelAddInModule<ThisAddIn>
	{
		public AccountModule(ITallerelHttpSession session) : base(session) { }

		protected override InitializationResult DoInitialization()
		{
			Menu.LoginMenuItem.Click += LoginMenuItem_Click;
			Menu.CreateAccountMenuItem.Click += CreateAccountMenuItem_Click;
			Menu.SettingsMenuItem.Click += SettingsMenuItem_Click;
			Menu.WebMenuItem.Click += WebMenuItem_Click;
			return InitializationResult.OK;
		}

		protected override void OnConnectivityChanged() { UpdateButtonStates(); }

		private void LoginMenuItem_Click(object sender, EventArgs e)
		{
			// When already authenticated, the click does nothing.
			if(!Connectivity.IsAuthenticated)
			{
				BrowserDialog.ShowLoginDialog(HttpSession);
				Connectivity.Authenticate();
			}
		}

		private void CreateAccountMenuItem_Click(object sender, EventArgs e)
		{
			var name = Context.CurrentProfile.DisplayName;
			var email = Context.CurrentProfile.UserEmailAddress;

			BrowserScenario scenario = BrowserScenarioFactory.CreateUserScenario(HttpSession, name, email);
			ShowScenario(scenario);
			Connectivity.Authenticate();
		}

		private void SettingsMenuItem_Click(object sender, EventArgs e)
		{
			var scenario = BrowserScenarioFactory.SettingsBrowserScenario(HttpSession);
			ShowScenario(scenario);
		}

		private void WebMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				// If no site URL is configured, nothing happens; if starting the default browser
				// fails, the error is logged and shown to the user.
				if(!string.IsNullOrEmpty(ApplicationSettings.SiteUrl)) { Process.Start(ApplicationSettings.SiteUrl + "?ref=Outlook"); }
			}
			catch(Exception exception)
			{
				Log.Error(UncategorizedLogEvents.Uncategorized_726, "Error launching browser: ", exception);
				Notifier.Error(Localization.Localizer.Localize(Booking.Messages.UnableToOpenDefaultBrowser));	
			}
			
		}

		private IEnumerable<Cookie> GetCookiesForExternalBrowser()
		{
			var list = new List<Cookie>();

			// A cookie with the Outlook auth name gets the web auth name in the returned list;
			// every other cookie keeps its name.
			foreach(Cookie cookie in HttpSession.Cookies)
			{
				var cookieCopy = cookie.Copy();
				if(cookieCopy.Name == Connectivity.OutlookAuthCookieName) { cookieCopy.Name = Connectivity.WebAuthCookieName; }
				list.Add(cookieCopy);
			}
			return list;
		}

		/// <summary>
		/// Handles updates to buttons based on add-in state.
		/// </summary>
		/// <param name="suspension">Whether the Add-In is suspended.</param>
		protected override void OnAddInSuspended(AddInSuspension suspension) {UpdateButtonStates(); }

		private void UpdateButtonStates()
		{
			var connected = Connectivity.IsConnected;
			var authenticated = Connectivity.IsAuthenticated;

			// & binds tighter than &&, so this reads as (not suspended and connected) and not
			// authenticated; for example, connected, not suspended and unauthenticated gives
			// visible, and authenticating hides it.
			Menu.CreateAccountMenuItem.Visible = !IsAddInSuspended & connected && !authenticated;
			Menu.CreateAccountMenuItem.Enabled = !authenticated;

			Menu.SettingsMenuItem.Visible = !IsAddInSuspended & connected;
			// Settings is shown whenever connected and not suspended, but it is enabled only after
			// authentication.
			Menu.SettingsMenuItem.Enabled = authenticated;

			// Unlike the other items, visibility here ignores suspension and also needs the
			// server-side flag.
			Menu.WebMenuItem.Visible = connected && Context.GetServerDefinedConfiguration().ShowOpenInWebMenuItem;
			Menu.WebMenuItem.Enabled = authenticated;

			// In automatic identification mode, Login is always hidden and its Enabled value is
			// left as it was.
			if(Connectivity.AuthenticationMode == AuthenticationMode.AutomaticIdentification)
			{
				Menu.LoginMenuItem.Visible = false;
			}
			else
			{
				Menu.LoginMenuItem.Visible = !IsAddInSuspended & connected && !authenticated;
				Menu.LoginMenuItem.Enabled = !authenticated;
			}
		}
	}
}
