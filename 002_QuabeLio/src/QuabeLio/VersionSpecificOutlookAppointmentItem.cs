/*
 * Wraps an Outlook AppointmentItem for the shared base class and answers its COM-facing queries:
 * owner and organizer descriptors, time zones, calendar folder IDs and MAPI property values. Owner
 * and organizer descriptors are built once per address, kept in a static dictionary shared by all
 * instances, and handed out as clones. Resolving the owner first runs a one-time check that can
 * rewrite the global user EntryID preamble, then looks the owner up by distinguished name and
 * falls back to CreateRecipient. When asked to register events, the constructor hooks item and
 * inspector events and forwards them to the base class's On… methods. Dispose unhooks them, and
 * the inspector's Close handler raises Closed and then calls Dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Office.Interop.Outlook;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using Tallerel;
using TimeZone = Microsoft.Office.Interop.Outlook.TimeZone;
using Exception = System.Exception;
using QuabeLio.Descriptors;
using QuabeLio.Mapi;

namespace QuabeLio
{
	/// <summary>
	/// An appointment item that allows access to Customer Properties - outdated since VS2010 SP1
	/// </summary>
	/// <remarks>see http://blogs.msdn.com/b/vsto/archive/2010/04/06/tasks-and-custom-properties-are-replaced-after-save-in-outlook-2010.aspx</remarks>
	public class VersionSpecificOutlookAppointmentItem : OutlookAppointmentItemBase<AppointmentItem>, IDisposable
	{
		/// <summary>
		/// Keyed by owner address or organizer address, so both kinds share one map, and all access
		/// happens inside a lock on the dictionary itself. No code here removes entries, so a
		/// descriptor lives for the rest of the process.
		/// </summary>
		private static readonly Dictionary<string, ParticipantDescriptor> _participantDescriptors = new Dictionary<string, ParticipantDescriptor>();

		/// <summary>
		/// Only the event-registering constructor sets this, and Dispose treats a non-null value as
		/// proof that all seven handlers were attached.
		/// </summary>
		private Inspector _inspector;
		/// <summary>
		/// Set once the inspector closes, so that later reference counts above zero are logged as
		/// leaked COM references.
		/// </summary>
		private bool _hasInspectorBeenClosed;

		public override ParticipantDescriptor GetAppointmentOwner(bool includeFreeBusy)
		{
			var stopwatch = Stopwatch.StartNew();
			ParticipantDescriptor descriptor;
			lock (_participantDescriptors)
			{
				// On a miss the owner is resolved through COM while the lock is held, so callers
				// asking about any address wait for that lookup.
				if (!_participantDescriptors.TryGetValue(ItemOwnerAddress, out descriptor))
				{
					descriptor = CreateOwnerDescriptor();
					_participantDescriptors[ItemOwnerAddress] = descriptor;
				}
				// Taken while the lock is still held, so the caller works on a Clone() result and
				// never on the cached instance.
				descriptor = descriptor.Clone();
			}
			// Free/busy data is not cached: it is fetched on every call, outside the lock, and
			// written only onto the clone. This step resolves the owner again instead of reusing
			// the cached lookup.
			if (includeFreeBusy)
			{
				using (var session = ComProxy.For<NameSpace>(Item.Session))
				{
					using (var ownerRecipient = ComProxy.For<Recipient>(ResolveOwner(session.Proxy)))
					using (var ownerEntry = ComProxy.For<AddressEntry>(ownerRecipient.Proxy.AddressEntry))
					{
						ParticipantResolver resolver = CreateParticipantResolver();
						descriptor.FreeBusy = resolver.GetFreeBusyForParticipant(ownerEntry.Proxy, Start, true);
					}
				}
			}
			stopwatch.Stop();
			Log.Info(OutlookAddInLogEvents.AppointmentOwnerRetrieved, "Appointment owner retrieved", new { ElapsedMilliseconds = stopwatch.ElapsedMilliseconds, IncludeFreeBusy = includeFreeBusy });
			return descriptor;
		}

		public override ParticipantDescriptor GetAppointmentOrganizer()
		{
			AddressEntry organizer = null;
			ParticipantDescriptor descriptor = null;
			try
			{
				// Any failure here, including a null organizer whose Address access throws, is
				// logged in the catch. The descriptor then stays null and the code falls through
				// to the owner.
				organizer = Item.GetOrganizer();
				var address = organizer.Address;
				lock (_participantDescriptors)
				{
					if (!_participantDescriptors.TryGetValue(address, out descriptor))
					{
						// A new organizer descriptor goes into the same cache as owner
						// descriptors, so an organizer whose address equals an owner key reuses
						// that entry.
						descriptor = CreateParticipantResolver().ParseParticipant(organizer);
						_participantDescriptors[address] = descriptor;
					}
				}
			}
			catch (Exception ex)
			{
				Log.Error(UncategorizedLogEvents.Uncategorized_748, "Error occurred while creating organizer descriptor", ex);
			}
			finally
			{
				if (organizer.IsComObject()) { Marshal.ReleaseComObject(organizer); }
			}
			if (descriptor != null) { return descriptor.Clone(); }
			Log.Info(UncategorizedLogEvents.Uncategorized_481, "Was unable to create descriptor for the appointment organizer. Will return descriptor for owner instead.");
			// The fallback asks for the owner without free/busy, so callers cannot tell from the
			// result that the organizer lookup failed.
			return GetAppointmentOwner(false);
		}

		private ParticipantDescriptor CreateOwnerDescriptor()
		{
			using (var session = ComProxy.For<NameSpace>(Item.Session))
			{
				using (var owner = ComProxy.For<Recipient>(ResolveOwner(session.Proxy)))
				using (var ownerEntry = ComProxy.For<AddressEntry>(owner.Proxy.AddressEntry))
				{
					AddressEntry entry = ownerEntry.Proxy;
					// A non-Exchange entry is only logged; it is still parsed and cached like any
					// other.
					if (!entry.IsExchangeAddress())
					{
						Log.Info(UncategorizedLogEvents.Uncategorized_482, "Lookup of item owner didn't yield an Exchange user.");
					}
					return CreateParticipantResolver().ParseParticipant(entry);
				}
			}
		}

		private Recipient ResolveOwner(NameSpace session)
		{
			// Runs before the lookup because LookupRecipientByDistinguishedName may depend on
			// Utils.UserEntryIDPreamble, which this call can replace.
			VerifyUserEntryIDPreamble();

			Recipient ownerRecipient = ParticipantResolver.LookupRecipientByDistinguishedName(session, ItemOwnerAddress);
			// Three outcomes count as failure: no recipient, Resolve() returning false, or an
			// Address equal to the Name, which the code treats as a sign that the owner does not
			// exist.
			bool failure = false;
			if (ownerRecipient == null)
			{
				Log.Error(UncategorizedLogEvents.Uncategorized_749, " ParticipantResolver.LookupRecipientByDistinguishedName returned null.");
				failure = true;
			}
			else if (!ownerRecipient.Resolve())
			{
				Log.Error(UncategorizedLogEvents.Uncategorized_750, "Could not resolve owner retrieved by ID.");
				failure = true;
			}
			else if (ownerRecipient.Address == ownerRecipient.Name)
			{
				Log.Error(UncategorizedLogEvents.Uncategorized_751, "It appears that the owner retrieved by ID does not exists.");
				failure = true;
			}
			if (failure)
			{
				Log.Info(UncategorizedLogEvents.Uncategorized_483, "Resolving owner by DN...");
				// The fallback recipient is not passed through Resolve() here. A mismatching
				// Exchange address is only logged, and that recipient is still returned.
				ownerRecipient = session.CreateRecipient(ItemOwnerAddress);
				if (ownerRecipient.AddressEntry.IsExchangeAddress() && !ownerRecipient.AddressEntry.Address.Equals(ItemOwnerAddress, StringComparison.InvariantCultureIgnoreCase))
				{
					Log.Info(UncategorizedLogEvents.Uncategorized_484, string.Format("The resolved ExchangeAddress ({0}) does not match the ItemOwnerAddress obtained by parsing StoreEntryId ({1}). This might indicate that the company's Exchange provider has changed since this calendar was added to the current Outlook profile. Remove and re-add the calendar to mitigate this. OAB (Offline Address Book) files in user settings folder (e.g. C:\\Users\\{{User name}}\\AppData\\Local\\Microsoft\\Outlook) should possibly also be deleted.", ownerRecipient.AddressEntry.Address, ItemOwnerAddress));
				}
			}
			// The caller owns the returned COM object; the methods above wrap it in ComProxy so it
			// is released.
			return ownerRecipient;
		}

		/// <summary>
		/// Static, so the check covers the whole process rather than one item.
		/// </summary>
		private static bool hasPerformedUserEntryIDPreambleVerification = false;

		private void VerifyUserEntryIDPreamble()
		{
			try
			{
				// The finally block sets the flag even after an early return or an exception. The
				// check is therefore attempted once, even if the EntryID was empty at that moment.
				if (!hasPerformedUserEntryIDPreambleVerification)
				{
					string userEntryID = OutlookContext.CurrentProfile.UserEntryID;
					if (string.IsNullOrEmpty(userEntryID))
					{
						Log.Info(UncategorizedLogEvents.Uncategorized_485, "Cannot verify user EntryID preamble because the EntryID of the current user has not beem obtained.");
						return;
					}
					// The expected EntryID tail is the distinguished name as hex bytes in the
					// current culture's ANSI code page, followed by "00" for a terminating zero
					// byte.
					var suffixHex = OutlookContext.CurrentProfile.UserDistinguishedName.ToHex(Encoding.GetEncoding(System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.ANSICodePage)) + "00";
					if (!userEntryID.EndsWith(suffixHex))
					{
						Log.Error(UncategorizedLogEvents.Uncategorized_752, "Cannot verify user EntryID preamble because the EntryID is of a different scheme than expected.");
						return;
					}
					if (!userEntryID.StartsWith(Utils.UserEntryIDPreamble))
					{
						// Removing the suffix leaves the leading bytes, which replace the global
						// preamble used by all later lookups.
						var preamble = userEntryID.Replace(suffixHex, string.Empty);
						Log.Info(UncategorizedLogEvents.Uncategorized_486, "The EntryID of the current user did not have the expected preamble. Setting Utils.UserEntryIDPreamable to the current user EntryID preamble:  " + preamble);
						Utils.UserEntryIDPreamble = preamble;

						// A length mismatch is logged but the new preamble is kept anyway.
						if (preamble.Length != Utils.AssumedPreambleLength)
						{
							Log.Info(UncategorizedLogEvents.Uncategorized_487, string.Format("The length of the new preamble ({0}) is different from assumption ({1}).", preamble.Length, Utils.AssumedPreambleLength));
						}
					}
				}
			}
			finally
			{
				hasPerformedUserEntryIDPreambleVerification = true;
			}
		}

		private ParticipantResolver CreateParticipantResolver()
		{
			return ParticipantResolver.Create(OutlookContext);
		}

		/// <summary>
		/// Used for occurrence and exception items. It hooks no events and leaves _inspector null,
		/// so Dispose skips unhooking.
		/// </summary>
		public VersionSpecificOutlookAppointmentItem(AppointmentItem item, IOutlookContext outlookContext, DateTime originalStartDate, OutlookAppointmentItem masterAppointment)
			: base(item, outlookContext, originalStartDate, masterAppointment)
		{ }

		/// <summary>
		/// Passes DateTime.MinValue and no master to the base. When registerEvents is false the
		/// item gets no event handlers, which matches what Dispose expects.
		/// </summary>
		public VersionSpecificOutlookAppointmentItem(AppointmentItem item, IOutlookContext outlookContext, bool registerEvents)
			: base(item, outlookContext, DateTime.MinValue, null)
		{
			if (!registerEvents) { return; }
			item.Send += Item_Send;
			item.Write += Item_Write;
			item.Close += Item_Close;
			item.PropertyChange += Item_PropertyChange;
			_inspector = item.GetInspector;
			_inspector.Activate += Inspector_Event_Activate;
			_inspector.Deactivate += Inspector_Event_Deactivate;
			_inspector.Close += Inspector_Event_Close;
		}

		/// <summary>Unhooks what the three-argument constructor hooked, so a reopened item is not handled twice.</summary>
		public override void Dispose()
		{
			if (_inspector != null)
			{
				Item.Send -= Item_Send;
				Item.Write -= Item_Write;
				Item.Close -= Item_Close;
				Item.PropertyChange -= Item_PropertyChange;
				_inspector.Activate -= Inspector_Event_Activate;
				_inspector.Deactivate -= Inspector_Event_Deactivate;
				_inspector.Close -= Inspector_Event_Close;
			}
			// Handlers are removed before base disposal, so no Outlook event can reach a wrapper
			// that is being torn down.
			base.Dispose();
		}

		#region Overrides protected overrideable COM event handlers

		/// <summary>
		/// The Item_Send event occurs when the item is sent.
		/// </summary>
		private void Item_Send(ref bool Cancel)
		{
			// Cancel is left untouched, so sending always proceeds.
			Log.Info(OutlookServiceLogEvents.ItemSaved, "Item_Send", new { Saved = this.Saved });
			base.OnItemSend();
		}

		/// <summary>
		/// The Item_Write event occurs when an item is saved in a folder. Use this event to customize actions performed when your Outlook form saves an item.
		/// </summary>
		private void Item_Write(ref bool Cancel)
		{
			Log.Info(OutlookServiceLogEvents.ItemWrite, "Item_Write", new { Saved = this.Saved });
			base.OnItemWrite();
		}

		/// <summary>
		/// The Item_Close event occurs when the item window is about to close. Use this event to customize actions performed when your Outlook form closes.
		/// </summary>
		/// <param name="Cancel">Allows you to prevent the closing of the item</param>
		private void Item_Close(ref bool Cancel)
		{
			// Subscribers to Closing can veto the close; copying their Cancel back into the ref
			// parameter is what stops Outlook.
			var eventArgs = new CancelableAppointmentItemEventArgs(ApplicationGuid);
			OnClosing(eventArgs);
			if (eventArgs.Cancel)
			{
				Cancel = true;
				return;
			}
		}

		/// <summary>
		/// The PropertyChange event occurs after the PropertyChange event of the Items.ItemChange property, and after the Properties of the item have changed.
		/// </summary>
		/// <param name="Name">The name of the changed property.</param>
		private void Item_PropertyChange(string Name)
		{
			// The Outlook property name is passed through unchanged as the changed property's
			// name.
			OnPropertyChanged(new PropertyChangedEventArgs(Name));
		}

		#endregion

		#region Overrides private COM event handlers

		/// <summary>
		/// The Activate event occurs after the view is activated.
		/// </summary>
		private void Inspector_Event_Activate()
		{
			OnActivated(new AppointmentItemEventArgs(ApplicationGuid));
		}

		/// <summary>
		/// The Deactivate event occurs before the view becomes inactive.
		/// </summary>
		private void Inspector_Event_Deactivate()
		{
			OnDeactivated(new AppointmentItemEventArgs(ApplicationGuid));
		}

		/// <summary>
		/// The inpsector will never register the Item_Close event
		/// </summary>
		/// <see cref="http://msdn.microsoft.com/en-us/library/microsoft.office.interop.outlook.inspector.inspectorevents.close.aspx"/>
		private void Inspector_Event_Close()
		{
			// The flag is set before the handlers run, so reference counts reported during the
			// Dispose below are already checked against it.
			_hasInspectorBeenClosed = true;
			try
			{
				// Handler exceptions are logged rather than rethrown, so the Dispose in the
				// finally block still runs.
				OnClosed(new AppointmentItemEventArgs(ApplicationGuid));
			}
			catch (Exception exception)
			{
				Log.Error(OutlookServiceLogEvents.ClosedEventHandlerFailed, "An error has occurred in one of the Closed event-handlers", exception);
			}
			finally
			{
				// taken from http://msdn.microsoft.com/en-us/library/microsoft.office.interop.outlook.inspector.inspectorevents.close.aspx
				// see example code on page
				Dispose();
			}
		}

		#endregion

		#region Overrides abstract methods

		protected override string GetGlobalAppointmentID()
		{
			// Each abstract getter here refuses COM access when SafeToCOMInteract is false and
			// throws instead.
			if (!SafeToCOMInteract) { throw new UnsafeCOMInteractionException("Not safe to invoke GetGloablAppointmentID"); }
			return GetProperty<string>("GlobalAppointmentID");
		}

		protected override TimeZoneInfo GetNativeStartTimeZone()
		{
			if (!SafeToCOMInteract) { throw new UnsafeCOMInteractionException("Not safe to invoke GetNativeStartTimeZone()"); }
			TimeZone tz = Item.StartTimeZone;
			try
			{
				// Only the Outlook time-zone ID is read; the COM TimeZone is released in finally
				// once mapping completes or throws.
				return TimeZoneInfoHelper.FindSystemTimeZoneById(tz.ID);
			}
			finally
			{
				if (tz.IsComObject()) { Marshal.ReleaseComObject(tz); }
			}
		}

		protected override TimeZoneInfo GetNativeEndTimeZone()
		{
			if (!SafeToCOMInteract) { throw new UnsafeCOMInteractionException("Not safe to invoke GetNativeEndTimeZone()"); }
			TimeZone tz = Item.EndTimeZone;
			try
			{
				return TimeZoneInfoHelper.FindSystemTimeZoneById(tz.ID);
			}
			finally
			{
				if (tz.IsComObject()) { Marshal.ReleaseComObject(tz); }
			}
		}

		protected override TReturn LookupMapiProperty<TReturn>(SPropValuePropTag<TReturn> property)
		{
			try
			{
				// The PropertyAccessor route is tried first, and any exception silently sends the
				// lookup to the MAPI helper instead.
				return GetValueFromPropertyAccess<TReturn>(property.Schema);
			}
			catch (Exception)
			{}
			return this.GetMapiHelper().GetProperty(this, property);
		}

		protected override BinaryPropertyValue LookupMapiProperty(BinaryPropTag property)
		{
			try
			{
				// Same two-step order as above, with the raw bytes wrapped in a
				// BinaryPropertyValue.
				return new BinaryPropertyValue(GetValueFromPropertyAccess<byte[]>(property.Schema));
			}
			catch (Exception)
			{}
			return this.GetMapiHelper().GetProperty(this, property);
		}

		protected override string GetCalendarStoreID()
		{
			MAPIFolder calendarFolder = null;
			try
			{
				calendarFolder = GetCalendarFolder();
				return calendarFolder.StoreID;
			}
			finally
			{
				if (calendarFolder.IsComObject()) { Marshal.ReleaseComObject(calendarFolder); }
			}
		}

		protected override string GetCalendarEntryID()
		{
			MAPIFolder calendarFolder = null;
			try
			{
				calendarFolder = GetCalendarFolder();
				return calendarFolder.EntryID;
			}
			finally
			{
				if (calendarFolder.IsComObject()) { Marshal.ReleaseComObject(calendarFolder); }
			}
		}

		private MAPIFolder GetCalendarFolder()
		{
			// exceptions do not have the ability to access their parent folder
			if (RecurrenceState == RecurrenceState.Occurrence || RecurrenceState == RecurrenceState.Exception)
			{
				// So we get the master appointment and gets its ParentFolder
				return (Parent as VersionSpecificOutlookAppointmentItem).Item.Parent as MAPIFolder;
			}
			return Item.Parent as MAPIFolder;
		}

		/// <summary>
		/// The underlying COM object might be an appointments folder or not
		/// </summary>
		private T GetValueFromPropertyAccess<T>(string schemaName)
		{
			// The accessor is released in finally after the value has been read, whatever the
			// outcome.
			PropertyAccessor propertyAccessor = Item.PropertyAccessor;

			try
			{
				dynamic val = propertyAccessor.GetProperty(schemaName);

				// A value of another runtime type is converted; for example, an Int32 returned
				// when T is long becomes Int64 through Convert.ChangeType before the cast.
				if (val != null && val.GetType() != typeof(T))
				{
					val = Convert.ChangeType(val, typeof(T));
				}
				return (T)val;
			}
			finally
			{
				if (propertyAccessor.IsComObject()) { Marshal.ReleaseComObject(propertyAccessor); }
			}
		}

		protected override OutlookAppointmentItem WrapNativeItem(object item, bool registerEvents)
		{
			// Whether the new wrapper hooks events depends entirely on the registerEvents flag
			// passed in.
			return new VersionSpecificOutlookAppointmentItem(item as AppointmentItem, OutlookContext, registerEvents);
		}

		protected override OutlookAppointmentItem WrapNativeExceptionItem(object item, DateTime originalStartTime, OutlookAppointmentItem masterAppointment)
		{
			// Exception items are wrapped with their original start time and master, and no events
			// are hooked.
			return new VersionSpecificOutlookAppointmentItem(item as AppointmentItem, OutlookContext, originalStartTime, masterAppointment);
		}

		protected virtual void DebugAppointmentRefCount()
		{}

		protected override void ReferenceCountAfterRelease(int referenceCount)
		{
			// Logs only when the inspector has already closed; before that, outstanding references
			// are expected.
			if (_hasInspectorBeenClosed && referenceCount > 0) { Log.Error(OutlookServiceLogEvents.ComObjectNotDisposed, "Underlying COM-object hasn't been properly disposed.", new { ReferenceCount = referenceCount }); }
		}

		protected virtual int ReleaseComObject(object comObject)
		{
			// Returns the count of references left after release, or 0 when the argument is not a
			// COM object.
			return comObject.IsComObject() ? Marshal.ReleaseComObject(comObject) : 0;
		}

		#endregion

	}
}
