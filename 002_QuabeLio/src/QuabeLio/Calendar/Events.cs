/*
 * Listens to Outlook explorer and calendar folder events and turns them into AppointmentAdded,
 * AppointmentModified, AppointmentDeleted and AppointmentCopyAdded notifications. On a folder
 * switch, a calendar folder whose store is an Exchange store is passed to HookupCalendarEvents; a
 * calendar on any other store is remembered as ignored. The paste, add, change and delete handlers
 * share the _itemsPasted queue. A paste records the pasted appointments, and the next ItemAdd or
 * ItemChange calls consume them in order, which lets an add be told apart as a copy or as the same
 * item put back. Each raise path builds a MetaDescriptor through GetDescriptorFor and filters it
 * by permission and meeting-invitation rules before calling subscribers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Outlook;
using QuabeLio.Booking;
using QuabeLio.Descriptors;
using Tallerel;
using Exception = System.Exception;

namespace QuabeLio.Calendar
{
    internal partial class CalendarMonitor
    {
        private readonly Explorer _explorer;
        private readonly IOutlookContext _outlookContext;
        /// <summary>
        /// When true, meeting invitations are dropped twice: once on the raw COM item in each
        /// handler, and again on the built descriptor in RejectedByFilters.
        /// </summary>
        private readonly bool _ignoreMeetingInvitations;
        private readonly bool _includeAppointmentCopyMonitoring;
        /// <summary>
        /// Set to local time at the start of every CalendarItems_ItemChange call, before any
        /// filtering, so it records the last change notification even when that change is then
        /// ignored.
        /// </summary>
        private DateTime changeEventOccurenceTime;

        /// <summary>
        /// Turns on the Info trace at the start of most handlers; CalendarItems_ItemAdd writes its
        /// trace whatever this flag says.
        /// </summary>
        public bool DebugMode { get; set; }

        public event EventHandler<EventArgs<AppointmentEvent>> AppointmentAdded;
        public event EventHandler<EventArgs<AppointmentCopy>> AppointmentCopyAdded;
        public event EventHandler<EventArgs<AppointmentEvent>> AppointmentModified;
        public event EventHandler<EventArgs<AppointmentDescriptor>> AppointmentDeleted;

        public CalendarMonitor(IOutlookContext outlookContext, Explorer anExplorer, bool ignoreMeetingInvitations = true, bool includeAppointmentCopyMonitoring = false)
        {
            _outlookContext = outlookContext;
            _explorer = anExplorer;
            _ignoreMeetingInvitations = ignoreMeetingInvitations;
            _includeAppointmentCopyMonitoring = includeAppointmentCopyMonitoring;
        }

        private readonly Dictionary<string, MAPIFolder> _folders = new Dictionary<string, MAPIFolder>();
        /// <summary>
        /// Paths of calendar folders found not to be on an Exchange store; this is checked first,
        /// so later switches to the same folder skip the store lookup and the log line.
        /// </summary>
        private readonly HashSet<string> _ignoredFolders = new HashSet<string>();
        private readonly List<Items> _calendarItems = new List<Items>();

        /// <summary>
        /// The new folder is released at the end unless it went to HookupCalendarEvents and that
        /// call returned true, in which case the reference is kept alive.
        /// </summary>
        private void Explorer_BeforeFolderSwitch(object aNewFolder, ref bool Cancel)
        {
            if(DebugMode)
                Tallerel.Log.Info(Tallerel.UncategorizedLogEvents.Uncategorized_464, "Explorer_BeforeFolderSwitch");

            var folder = aNewFolder as MAPIFolder;
            var mustReleaseFolder = aNewFolder != null;
            if(folder != null && !_ignoredFolders.Contains(folder.FolderPath) && folder.DefaultItemType == OlItemType.olAppointmentItem)
            {
                // The store COM object is released after the Exchange check, whichever branch ran.
                var store = folder.Store;
                if(store != null && store.ExchangeStoreType != OlExchangeStoreType.olNotExchange)
                {
                    if(HookupCalendarEvents(folder))
                        mustReleaseFolder = false;
                }
                else
                {
                    _ignoredFolders.Add(folder.FolderPath);
                    Tallerel.Log.Info(Tallerel.UncategorizedLogEvents.Uncategorized_465, $"Skipped monitoring of {folder.FolderPath} as it's not an Exchange calendar");
                }
                if(store.IsComObject())
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(store);
            }
            if(mustReleaseFolder && folder.IsComObject())
                System.Runtime.InteropServices.Marshal.ReleaseComObject(folder);
        }

        /// <summary>
        /// Descriptors of the appointments in the clipboard at paste time, in selection order. Each
        /// later ItemAdd takes one from the front, while ItemChange removes the front only when its
        /// Id matches. A delete or any handler exception empties the queue, so stale entries cannot
        /// pair with unrelated adds.
        /// </summary>
        private readonly Queue<MetaDescriptor> _itemsPasted = new Queue<MetaDescriptor>();

        private void Explorer_BeforeItemPaste(ref object ClipboardContent, MAPIFolder Target, ref bool Cancel)
        {
            if(DebugMode)
                Tallerel.Log.Info(Tallerel.UncategorizedLogEvents.Uncategorized_466, "Explorer_BeforeItemPaste");

            try
            {
                // The paste target folder is released at once; only the clipboard selection is
                // used.
                if(Target.IsComObject())
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(Target);
                using(var selectionProxy = ComProxy.For<Selection>(ClipboardContent))
                {
                    var selection = selectionProxy.Proxy;
                    if(selection == null)
                        return;
                    // Outlook Selection collections are indexed from 1, so the loop runs from 1 to
                    // Count inclusive.
                    for(var i = 1; i <= selection.Count; i++)
                    {
                        var appointment = selection[i] as AppointmentItem;
                        if(appointment == null)
                            return;
                        if(_ignoreMeetingInvitations && appointment.IsMeetingInvitation())
                            return;
                        _itemsPasted.Enqueue(GetDescriptorFor(appointment));
                    }
                }
            }
            catch(Exception exc)
            {
                Tallerel.Log.Error(Tallerel.UncategorizedLogEvents.Uncategorized_727, "Unexpected exception occurred in BeforeItemPaste: ", exc);
                // A failure part-way through can leave a partly filled queue, so it is emptied
                // rather than trusted.
                _itemsPasted.Clear();
            }
        }

        private void DeletedItems_ItemAdd(object anItem)
        {
            if(DebugMode)
                Tallerel.Log.Info(Tallerel.UncategorizedLogEvents.Uncategorized_467, "DeletedItems_ItemAdd");

            try
            {
                using(var appointmentProxy = ComProxy.For<AppointmentItem>(anItem))
                {
                    if(appointmentProxy.IsNull)
                        return;

                    // Pending paste entries are discarded as soon as an appointment reaches
                    // Deleted Items, before the invitation filter runs, so even an ignored
                    // invitation clears them.
                    _itemsPasted.Clear();

                    if(_ignoreMeetingInvitations && appointmentProxy.Proxy.IsMeetingInvitation())
                        return;
                    OnItemDeleted(GetDescriptorFor(appointmentProxy.Proxy), "DeletedItems_ItemAdd");
                }
            }
            catch(Exception exc)
            {
                Tallerel.Log.Error(Tallerel.UncategorizedLogEvents.Uncategorized_728, "Unexpected exception occurred in ItemDelete: ", exc);
                _itemsPasted.Clear();
            }
        }

        private void CalendarItems_ItemAdd(object anItem)
        {
            // The server-defined configuration is queried on every add, so this check follows
            // whatever that call returns at the time.
            if(_outlookContext.GetServerDefinedConfiguration().SuppressItemAddEvent)
            {
                Tallerel.Log.Info(Tallerel.OutlookAddInLogEvents.SuppressedItemAdd, "Suppressed CalendarItems_ItemAdd");
                return;
            }
            Tallerel.Log.Info(Tallerel.OutlookAddInLogEvents.CalendarItemAddTriggered, "CalendarItems_ItemAdd");

            try
            {
                using(var appointment = ComProxy.For<AppointmentItem>(anItem))
                {
                    if(appointment.IsNull)
                        return;
                    if(_ignoreMeetingInvitations && appointment.Proxy.IsMeetingInvitation())
                        return;
                    // If the context knows this appointment as open, that object is told about the
                    // add instead, and no AppointmentAdded is raised.
                    var openAppointment = _outlookContext.FindOpenAppointment(appt => appt.EntryID == appointment.Proxy.EntryID);
                    if(openAppointment != null)
                    {
                        openAppointment.OnAddedToCalendar();
                        return;
                    }

                    var descriptor = GetDescriptorFor(appointment.Proxy);
                    // Example: pasting appointments A and B queues [A, B]. The first add, with a
                    // new Id X, pairs A with X and raises AppointmentCopyAdded; the next add pairs
                    // B with the following item. If an added item keeps A's Id, the same
                    // appointment was put back, so it is reported as a modification.
                    if(_itemsPasted.Count > 0) //paste operation in progress
                    {
                        var copy = new AppointmentCopy
                                   {
                                       Original = _itemsPasted.Dequeue().AppointmentDescriptor,
                                       Copy = descriptor.AppointmentDescriptor
                                   };
                        if(copy.Original.Id == copy.Copy.Id) //paste occurrence, not copy
                            OnItemChanged(descriptor, true, "CalendarItems_ItemAdd");
                        else
                            OnItemCopied(copy, "CalendarItems_ItemAdd");
                    }
                    else
                        OnItemAdded(descriptor, true, "CalendarItems_ItemAdd");
                }
            }
            catch(Exception exc)
            {
                Tallerel.Log.Error(Tallerel.UncategorizedLogEvents.Uncategorized_729, "Unexpected exception occurrred in ItemAdd: ", exc);
                _itemsPasted.Clear();
            }
        }

        private void CalendarItems_ItemChange(object anItem)
        {
            if(DebugMode)
                Tallerel.Log.Info(Tallerel.UncategorizedLogEvents.Uncategorized_469, "CalendarItems_ItemChange");

            changeEventOccurenceTime = DateTime.Now;

            try
            {
                using(var appointment = ComProxy.For<AppointmentItem>(anItem))
                {
                    string entryId;
                    // Only the validity checks and the EntryID read are guarded here, so a COM
                    // failure at this point ends the call without clearing the paste queue.
                    try
                    {
                        if(appointment.IsNull)
                            return;

                        if(_ignoreMeetingInvitations && appointment.Proxy.IsMeetingInvitation())
                            return;
                        entryId = appointment.Proxy.EntryID;
                    }
                    catch(System.Runtime.InteropServices.COMException exc)
                    {
                        // A COM error with this particular code is logged only when Exchange runs
                        // in cached mode and is silently dropped otherwise; any other code is
                        // always logged.
                        if(exc.ErrorCode != unchecked((int)0x8004010F) || _outlookContext.ExchangeConnectionMode.IsCachedMode())
                        {
                            Tallerel.Log.Error(Tallerel.UncategorizedLogEvents.Uncategorized_730, "COMException occurred in CalendarItems_ItemChange. ",
                                                exc);
                        }
                        return;
                    }

                    // An empty EntryID skips the open-appointment lookup and goes straight to
                    // raising AppointmentModified.
                    if(!string.IsNullOrEmpty(entryId))
                    {
                        var openAppointment = _outlookContext.FindOpenAppointment(appt => appt.EntryID == entryId);
                        if(openAppointment != null)
                        {
                            openAppointment.OnChangedInCalendar();
                            return;
                        }
                    }

                    var descriptor = GetDescriptorFor(appointment.Proxy);

                    // A change to the item at the front of the paste queue consumes that entry, so
                    // the next ItemAdd is not paired with it.
                    if(_itemsPasted.Count > 0 && _itemsPasted.Peek().AppointmentDescriptor.Id == descriptor.AppointmentDescriptor.Id)
                        _itemsPasted.Dequeue();
                    OnItemChanged(descriptor, true, "CalendarItems_ItemChange");
                }
            }
            catch(Exception exc)
            {
                Tallerel.Log.Error(Tallerel.UncategorizedLogEvents.Uncategorized_731, "Unexpected exception occurred in ItemChange: ", exc);
                _itemsPasted.Clear();
            }
        }

        private void Calendar_BeforeItemMove(object anItem, MAPIFolder aMoveToFolder, ref bool Cancel)
        {
            if(DebugMode)
                Tallerel.Log.Info(Tallerel.UncategorizedLogEvents.Uncategorized_472, "Calendar_BeforeItemMove");

            var referenceCount = anItem.GetReferenceCount();

            try
            {
                using(var appointmentProxy = ComProxy.For<AppointmentItem>(anItem))
                {
                    // A null destination folder is treated as a delete, and AppointmentDeleted is
                    // raised here, before the move takes place.
                    if(aMoveToFolder == null)
                    {
                        //Is delete operation;..
                        if(appointmentProxy.Proxy != null && (!_ignoreMeetingInvitations || !appointmentProxy.Proxy.IsMeetingInvitation()))
                            OnItemDeleted(GetDescriptorFor(appointmentProxy.Proxy), "Calendar_BeforeItemMove");
                    }
                    else if(aMoveToFolder.IsComObject())
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(aMoveToFolder);
                }
            }
            catch(Exception exc)
            {
                Tallerel.Log.Error(Tallerel.UncategorizedLogEvents.Uncategorized_732, "Unexpected exeption occurred in BeforeItemMove: ", exc);
            }
        }

        /// <summary>
        /// Deletions, additions and changes are dropped when the current principal lacks modify
        /// permission or the descriptor is a filtered meeting invitation.
        /// </summary>
        private void OnItemDeleted(MetaDescriptor descriptor, string originator)
        {
            if(!descriptor.PrincipalHasModifyPermission || RejectedByFilters(descriptor.AppointmentDescriptor))
                return;

            // The delegate is copied to a local first, so a subscriber removed between the null
            // check and the call cannot cause a null invocation.
            var handler = AppointmentDeleted;
            if(handler != null)
                handler(this, new EventArgs<AppointmentDescriptor>(descriptor.AppointmentDescriptor) {Originator = $"{GetType().Name}.{originator}"});
        }

        private void OnItemCopied(AppointmentCopy copy, string originator)
        {
            // A copy is filtered only on the original's invitation flag; neither side gets a
            // permission check.
            if(RejectedByFilters(copy.Original))
                return;

            var handler = AppointmentCopyAdded;
            if(handler != null)
                handler(this, new EventArgs<AppointmentCopy>(copy) {Originator = $"{GetType().Name}.{originator}"});
        }

        /// <summary>
        /// Every caller in this class passes true for wasAddedByCurrentUser.
        /// </summary>
        private void OnItemAdded(MetaDescriptor descriptor, bool wasAddedByCurrentUser, string originator)
        {
            if(!descriptor.PrincipalHasModifyPermission || RejectedByFilters(descriptor.AppointmentDescriptor))
                return;

            var handler = AppointmentAdded;
            if(handler != null)
                handler(this, new EventArgs<AppointmentEvent>(new AppointmentEvent
                                                              {
                                                                  Appointment = descriptor.AppointmentDescriptor,
                                                                  WasGeneratedByCurrentUser = wasAddedByCurrentUser
                                                              }) {Originator = $"{GetType().Name}.{originator}"});
        }

        private void OnItemChanged(MetaDescriptor descriptor, bool wasChangedByCurrentUser, string originator)
        {
            if(!descriptor.PrincipalHasModifyPermission || RejectedByFilters(descriptor.AppointmentDescriptor))
                return;

            var handler = AppointmentModified;
            if(handler != null)
                handler(this, new EventArgs<AppointmentEvent>(new AppointmentEvent
                                                              {
                                                                  Appointment = descriptor.AppointmentDescriptor,
                                                                  WasGeneratedByCurrentUser = wasChangedByCurrentUser
                                                              }) {Originator = $"{GetType().Name}.{originator}"});
        }

       /// <summary>
       /// Wraps the COM appointment, reads its full descriptor and the principal's modify
       /// permission, and disposes the wrapper before returning both.
       /// </summary>
       private MetaDescriptor GetDescriptorFor(AppointmentItem appointment)
        {
            using(var entity = new VersionSpecificOutlookAppointmentItem(appointment, _outlookContext, false))
                return new MetaDescriptor(entity.ToFullDescriptor(), entity.HasModifyPermission);
        }

        /// <summary>
        /// A second invitation check on the built descriptor; when _ignoreMeetingInvitations is off
        /// it rejects nothing.
        /// </summary>
        private bool RejectedByFilters(AppointmentDescriptor descriptor)
        {
            return _ignoreMeetingInvitations && descriptor.IsMeetingInvitation;
        }

        /// <summary>
        /// Pairs a descriptor with the permission flag read at the same moment, so the raise
        /// methods can filter without touching the COM item again.
        /// </summary>
        private class MetaDescriptor
        {
            public AppointmentDescriptor AppointmentDescriptor { get; private set; }
            public bool PrincipalHasModifyPermission { get; private set; }

            public MetaDescriptor(AppointmentDescriptor descriptor, bool principalHasModifierPermission)
            {
                AppointmentDescriptor = descriptor;
                PrincipalHasModifyPermission = principalHasModifierPermission;
            }
        }
    }

    /// <summary>
    /// Value carries the payload; CalendarMonitor sets Originator to name the handler that raised
    /// the event.
    /// </summary>
    public class EventArgs<T> : System.EventArgs
    {
        public T Value { get; set; }
        public string Originator { get; set; }

        public EventArgs(T aValue)
        {
            Value = aValue;
        }
    }

    /// <summary>
    /// Adds a settable Cancel flag that subscribers can use to report back to whoever raised the
    /// event.
    /// </summary>
    public class CancelEventArgs<T> : EventArgs<T>
    {
        public bool Cancel { get; set; }
        public CancelEventArgs(T aValue) : base(aValue)
        {
        }
    }
}
