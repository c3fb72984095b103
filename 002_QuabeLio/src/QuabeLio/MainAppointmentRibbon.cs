using System;
using Tallerel;
using Tallerel.Processing;
using Office = Microsoft.Office.Core;
using Microsoft.Office.Tools.Ribbon;
using QuabeLio.Booking;
using QuabeLio.Calendar;
using QuabeLio.Localization;
using QuabeLio.Net;
using QuabeLio.Services;
using QuabeLio.UI;
using WelreDor;


namespace QuabeLio
{
	public class MainAppointmentRibbon : RibbonBase
	{
		private System.ComponentModel.IContainer components = null;
		private AppointmentController _controller;
		private bool _hasPerformedContextCleanup;

		internal RibbonTab tab1;
		internal RibbonTab tab2;
		internal RibbonGroup tallerelRibbonGroup;
		internal RibbonGroup tallerelRibbonGroup2;
		internal RibbonButton addBookingsButton;
		internal RibbonButton addBookingsButton2;
		internal RibbonButton editBookingsButton;
		internal RibbonButton editBookingsButton2;
		internal RibbonButton messageButton;
		internal RibbonButton messageButton2;
		internal RibbonMenu quickBookingMenu;
		internal RibbonMenu quickBookingMenu2;
		internal RibbonMenu quickBookingOtherMenu;
		internal RibbonMenu quickBookingOtherMenu2;

		IOutlookContext OutlookCtx { get { return OutlookContext.Current; } }
		IAppointmentContext AppointmentContext { get { return OutlookCtx.CurrentAppointmentContext; } }

		public MainAppointmentRibbon() : base(Globals.Factory.GetRibbonFactory())
		{
			InitializeComponent();
		}

		private void MainAppointmentRibbon_Load(object sender, RibbonUIEventArgs e)
		{
			try
			{
				if(AppointmentContext == null)
				{
					tallerelRibbonGroup.Visible = false;
					tallerelRibbonGroup2.Visible = false;
					CleanupContext();
					return;
				}

				// Check whether we should hide tallerel UI
				var globalAppointmentId = AppointmentContext.Appointment.GlobalAppointmentID;
				var isVCalendarItem = IsVCalendarUid(globalAppointmentId);

				if(isVCalendarItem) { Log.Info(UncategorizedLogEvents.Uncategorized_312, "Ribbon will be hidden as the opened appointment is a vCalendar/iCalendar item"); }

				tallerelRibbonGroup.Visible = tallerelRibbonGroup2.Visible = !isVCalendarItem;
				tallerelRibbonGroup.Label = Localizer.Localize(Labels.RoomsAndResources);
				tallerelRibbonGroup2.Label = Localizer.Localize(Labels.RoomsAndResources);
				_controller = CreateAppointmentController();
				_controller.Start();
			}
			catch(Exception ex)
			{
				Log.Error(UncategorizedLogEvents.Uncategorized_614, "Error occurred on Ribbon Load: ", ex);
			}
		}

		private static bool IsVCalendarUid(string globalAppointmentId)
		{
			if(string.IsNullOrEmpty(globalAppointmentId) || globalAppointmentId.Length < 104) { return false; }
			return globalAppointmentId.Substring(80, 24) == "7643616C2D55696401000000";
		}

		private AppointmentController CreateAppointmentController()
		{
			var outlookAppointmentItem = AppointmentContext.Appointment;
			IProcessor appointmentProcessor = new AppointmentProcessorAdapter(outlookAppointmentItem, OutlookCtx.Get<TallerelCalendarEventQueue>("EventQueue"));
			var applicationService = IoC.Resolve<IApplicationService>();
			var httpSession = IoC.Resolve<ITallerelHttpSession>();
			var scenarioStrategy = new AppointmentScenarioStrategy(outlookAppointmentItem, applicationService, httpSession);
			IQuickBookingRenderer quickBookingRenderer = OutlookCtx.GetServerDefinedConfiguration().QuickBookingEnabled ? new QuickBookingRenderer() : (IQuickBookingRenderer)new NullQuickBookingRenderer();
			ResourceService resourceService = new ResourceService(applicationService, outlookAppointmentItem);
			return new AppointmentController(appointmentProcessor, outlookAppointmentItem, OutlookCtx, scenarioStrategy, GetAppointmentUi(quickBookingRenderer, resourceService), quickBookingRenderer, applicationService, httpSession, IoC.Resolve<AppointmentDescriptorCache>(), resourceService);
		}

		private AddInAppointmentUI GetAppointmentUi(IQuickBookingRenderer quickBookingRenderer, ResourceService resourceService)
		{
			var addBookingsUI = new SynchronizedButtons(new Office2007Button(addBookingsButton, Images.AddBookingsRibbonImage), new Office2007Button(addBookingsButton2, Images.AddBookingsRibbonImage));
			var editBookingsUI = new SynchronizedButtons(new Office2007Button(editBookingsButton, Images.EditBookingsRibbonImage), new Office2007Button(editBookingsButton2, Images.EditBookingsRibbonImage));
			var messageUI = new SynchronizedButtons(new Office2007Button(messageButton, Images.AlertRibbonImage), new Office2007Button(messageButton2, Images.AlertRibbonImage));

			Action<IOutlookPopupMenu> renderQuickBookings = menu =>
			{
				var resources = resourceService.LoadResources();
				quickBookingRenderer.RenderRooms(resources, menu);
			};

			Action<IOutlookPopupMenu> renderQuickBookingOthers = menu =>
			{
				var resources = resourceService.LoadResources();
				quickBookingRenderer.RenderOther(resources, menu);
			};

			var quickBookingUi = new SynchronizedPopupMenus(
				new LazyPopupMenu(new Office2007PopupMenu(quickBookingMenu, Images.AddBookingsImage),renderQuickBookings),
				new LazyPopupMenu(new Office2007PopupMenu(quickBookingMenu2, Images.AddBookingsImage), renderQuickBookings));

			var quickBookingOthersUi = new SynchronizedPopupMenus(
				new LazyPopupMenu(new Office2007PopupMenu(quickBookingOtherMenu, Images.AddBookingsImage), renderQuickBookingOthers),
				new LazyPopupMenu(new Office2007PopupMenu(quickBookingOtherMenu2, Images.AddBookingsImage), renderQuickBookingOthers));

			return new AddInAppointmentUI(addBookingsUI, editBookingsUI, messageUI, quickBookingUi, quickBookingOthersUi);
		}

		private void CleanupContext()
		{
			if(_hasPerformedContextCleanup) { return; }
			try
			{
				if(this.Context != null)
				{
					lock(OutlookContext.MarshalSyncRoot)
					{
						var inspector = this.Context as Microsoft.Office.Interop.Outlook.Inspector;

						if(inspector != null)
						{
							object currentItem = inspector.CurrentItem;
							if(currentItem != null)
							{
								try { if (currentItem.IsComObject()) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(currentItem); }
								catch(Exception ex) { Log.Error(UncategorizedLogEvents.Uncategorized_615, "Error releasing AppointmentItem (COMObject): ", ex); }
							}

							try { if (inspector.IsComObject()) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(inspector); }
							catch(Exception ex) { Log.Error(UncategorizedLogEvents.Uncategorized_616, "Error releasing Inspector (COMObject): ", ex); }

							currentItem = null;
							inspector = null;
							MarshalExt.GcCollectAndFinalize();
						}
					}
				}
			}
			catch(Exception ex) { Log.Error(UncategorizedLogEvents.Uncategorized_617, "Error cleaning up context: ", ex); }
			_hasPerformedContextCleanup = true;
		}

		private void MainAppointmentRibbon_Close(object sender, EventArgs e) { CleanupContext(); }

		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			var factory = Globals.Factory.GetRibbonFactory();
			this.tab1 = factory.CreateRibbonTab();
			this.tab2 = factory.CreateRibbonTab();
			this.tallerelRibbonGroup = factory.CreateRibbonGroup();
			this.tallerelRibbonGroup2 = factory.CreateRibbonGroup();
			this.addBookingsButton = factory.CreateRibbonButton();
			this.addBookingsButton2 = factory.CreateRibbonButton();
			this.editBookingsButton = factory.CreateRibbonButton();
			this.editBookingsButton2 = factory.CreateRibbonButton();
			this.messageButton = factory.CreateRibbonButton();
			this.messageButton2 = factory.CreateRibbonButton();
			this.quickBookingMenu = factory.CreateRibbonMenu();
			this.quickBookingMenu2 = factory.CreateRibbonMenu();
			this.quickBookingOtherMenu = factory.CreateRibbonMenu();
			this.quickBookingOtherMenu2 = factory.CreateRibbonMenu();
			this.tab1.SuspendLayout();
			this.tab2.SuspendLayout();
			this.tallerelRibbonGroup.SuspendLayout();
			this.tallerelRibbonGroup2.SuspendLayout();
			this.SuspendLayout();
			//
			// tab1
			//
			this.tab1.ControlId.ControlIdType = RibbonControlIdType.Office;
			this.tab1.ControlId.OfficeId = "TabAppointment";
			this.tab1.Groups.Add(this.tallerelRibbonGroup);
			this.tab1.Label = "TabAppointment";
			this.tab1.Name = "tab1";
			//
			// tab2
			//
			this.tab2.ControlId.ControlIdType = RibbonControlIdType.Office;
			this.tab2.ControlId.OfficeId = "TabSchedulingAssistant";
			this.tab2.Groups.Add(this.tallerelRibbonGroup2);
			this.tab2.Label = "TabSchedulingAssistant";
			this.tab2.Name = "tab2";
			//
			// tallerelRibbonGroup
			//
			this.tallerelRibbonGroup.Items.Add(this.addBookingsButton);
			this.tallerelRibbonGroup.Items.Add(this.editBookingsButton);
			this.tallerelRibbonGroup.Items.Add(this.messageButton);
			this.tallerelRibbonGroup.Items.Add(this.quickBookingMenu);
			this.tallerelRibbonGroup.Items.Add(this.quickBookingOtherMenu);
			this.tallerelRibbonGroup.Label = "Rooms and resources";
			this.tallerelRibbonGroup.Name = "tallerelRibbonGroup";
			//
			// tallerelRibbonGroup2
			//
			this.tallerelRibbonGroup2.Items.Add(this.addBookingsButton2);
			this.tallerelRibbonGroup2.Items.Add(this.editBookingsButton2);
			this.tallerelRibbonGroup2.Items.Add(this.messageButton2);
			this.tallerelRibbonGroup2.Items.Add(this.quickBookingMenu2);
			this.tallerelRibbonGroup2.Items.Add(this.quickBookingOtherMenu2);
			this.tallerelRibbonGroup2.Label = "Rooms and resources";
			this.tallerelRibbonGroup2.Name = "tallerelRibbonGroup2";
			//
			// addBookingsButton
			//
			this.addBookingsButton.ControlSize = Office.RibbonControlSize.RibbonControlSizeLarge;
			this.addBookingsButton.Enabled = false;
			this.addBookingsButton.Label = "Please wait...";
			this.addBookingsButton.Name = "addBookingsButton";
			this.addBookingsButton.ShowImage = true;
			//
			// addBookingsButton2
			//
			this.addBookingsButton2.ControlSize = Office.RibbonControlSize.RibbonControlSizeLarge;
			this.addBookingsButton2.Enabled = false;
			this.addBookingsButton2.Label = "Please wait...";
			this.addBookingsButton2.Name = "addBookingsButton2";
			this.addBookingsButton2.ShowImage = true;
			//
			// editBookingsButton
			//
			this.editBookingsButton.ControlSize = Office.RibbonControlSize.RibbonControlSizeLarge;
			this.editBookingsButton.Enabled = false;
			this.editBookingsButton.Label = "Please wait...";
			this.editBookingsButton.Name = "editBookingsButton";
			this.editBookingsButton.ShowImage = true;
			this.editBookingsButton.Visible = false;
			//
			// editBookingsButton2
			//
			this.editBookingsButton2.ControlSize = Office.RibbonControlSize.RibbonControlSizeLarge;
			this.editBookingsButton2.Enabled = false;
			this.editBookingsButton2.Label = "Please wait...";
			this.editBookingsButton2.Name = "editBookingsButton2";
			this.editBookingsButton2.ShowImage = true;
			this.editBookingsButton2.Visible = false;
			//
			// messageButton
			//
			this.messageButton.ControlSize = Office.RibbonControlSize.RibbonControlSizeLarge;
			this.messageButton.Label = "Important message";
			this.messageButton.Name = "messageButton";
			this.messageButton.ShowImage = true;
			this.messageButton.Visible = false;
			//
			// messageButton2
			//
			this.messageButton2.ControlSize = Office.RibbonControlSize.RibbonControlSizeLarge;
			this.messageButton2.Label = "Important message";
			this.messageButton2.Name = "messageButton2";
			this.messageButton2.ShowImage = true;
			this.messageButton2.Visible = false;
			//
			// quickBookingMenu
			//
			this.quickBookingMenu.Dynamic = true;
			this.quickBookingMenu.Label = "Book Room";
			this.quickBookingMenu.Name = "quickBookingMenu";
			this.quickBookingMenu.Visible = false;
			//
			// quickBookingMenu2
			//
			this.quickBookingMenu2.Dynamic = true;
			this.quickBookingMenu2.Label = "Book Room";
			this.quickBookingMenu2.Name = "quickBookingMenu2";
			this.quickBookingMenu2.Visible = false;
			//
			// quickBookingOtherMenu
			//
			this.quickBookingOtherMenu.Dynamic = true;
			this.quickBookingOtherMenu.Label = "Book Other";
			this.quickBookingOtherMenu.Name = "quickBookingOtherMenu";
			this.quickBookingOtherMenu.Visible = false;
			//
			// quickBookingOtherMenu2
			//
			this.quickBookingOtherMenu2.Dynamic = true;
			this.quickBookingOtherMenu2.Label = "Book Other";
			this.quickBookingOtherMenu2.Name = "quickBookingOtherMenu2";
			this.quickBookingOtherMenu2.Visible = false;
			//
			// MainAppointmentRibbon
			//
			this.Name = "MainAppointmentRibbon";
			this.RibbonType = "Microsoft.Outlook.Appointment";
			this.Tabs.Add(this.tab1);
			this.Tabs.Add(this.tab2);
			this.Load += new RibbonUIEventHandler(this.MainAppointmentRibbon_Load);
			this.Close += new EventHandler(this.MainAppointmentRibbon_Close);
			this.tab1.ResumeLayout(false);
			this.tab1.PerformLayout();
			this.tab2.ResumeLayout(false);
			this.tab2.PerformLayout();
			this.tallerelRibbonGroup.ResumeLayout(false);
			this.tallerelRibbonGroup.PerformLayout();
			this.tallerelRibbonGroup2.ResumeLayout(false);
			this.tallerelRibbonGroup2.PerformLayout();
			this.ResumeLayout(false);
		}
	}

	[System.Diagnostics.DebuggerNonUserCodeAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "11.0.0.0")]
	internal sealed class ThisRibbonCollection : Microsoft.Office.Tools.Ribbon.RibbonCollectionBase
	{
		internal MainAppointmentRibbon MyRibbon => this.GetRibbon<MainAppointmentRibbon>();

		internal ThisRibbonCollection(Microsoft.Office.Tools.Ribbon.RibbonFactory factory) : base(factory) { }

		internal ThisRibbonCollection this[Microsoft.Office.Interop.Outlook.Inspector inspector]
		{
			get { return this.GetRibbonContextCollection<ThisRibbonCollection>(inspector); }
		}

		internal ThisRibbonCollection this[Microsoft.Office.Interop.Outlook.Explorer explorer]
		{
			get { return this.GetRibbonContextCollection<ThisRibbonCollection>(explorer); }
		}
	}

	[System.Diagnostics.DebuggerNonUserCodeAttribute()]
	internal sealed class ThisFormRegionCollection : Microsoft.Office.Tools.Outlook.FormRegionCollectionBase
	{
		public ThisFormRegionCollection(System.Collections.Generic.IList<Microsoft.Office.Tools.Outlook.IFormRegion> list) : base(list)
		{
		}

		internal QuabeLio.WindowFormRegionCollection this[Microsoft.Office.Interop.Outlook.Explorer explorer]
		{
			get
			{
				return ((QuabeLio.WindowFormRegionCollection)(Globals.ThisAddIn.GetFormRegions(explorer, typeof(QuabeLio.WindowFormRegionCollection))));
			}
		}

		internal QuabeLio.WindowFormRegionCollection this[Microsoft.Office.Interop.Outlook.Inspector inspector]
		{
			get
			{
				return ((QuabeLio.WindowFormRegionCollection)(Globals.ThisAddIn.GetFormRegions(inspector, typeof(QuabeLio.WindowFormRegionCollection))));
			}
		}
	}

	[System.Diagnostics.DebuggerNonUserCodeAttribute()]
	internal sealed class WindowFormRegionCollection : Microsoft.Office.Tools.Outlook.FormRegionCollectionBase
	{
		public WindowFormRegionCollection(System.Collections.Generic.IList<Microsoft.Office.Tools.Outlook.IFormRegion> list) : base(list)
		{
		}
	}
}
