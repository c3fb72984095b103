using Microsoft.Office.Interop.Outlook;

namespace QuabeLio.Calendar
{
    internal partial class CalendarMonitor
    {
        /// <summary>Kept so that its ItemAdd keeps firing.</summary>
        private Items _deletedItems;

        /// <summary>
        /// Watches the default calendar, the folder the explorer shows and each folder it switches to (Exchange calendars
        /// only), the Deleted Items folder, and pastes when copies are monitored.
        /// </summary>
        public void Monitor()
        {
            _explorer.BeforeFolderSwitch += Explorer_BeforeFolderSwitch;
            if(_includeAppointmentCopyMonitoring)
                _explorer.BeforeItemPaste += Explorer_BeforeItemPaste;

            var session = _explorer.Session;
            _deletedItems = session.GetDefaultFolder(OlDefaultFolders.olFolderDeletedItems).Items;
            _deletedItems.ItemAdd += DeletedItems_ItemAdd;

            var cancel = false;
            Explorer_BeforeFolderSwitch(session.GetDefaultFolder(OlDefaultFolders.olFolderCalendar), ref cancel);
            Explorer_BeforeFolderSwitch(_explorer.CurrentFolder, ref cancel);
        }

        /// <summary>Hooks a calendar folder's item events once; false when it is hooked already.</summary>
        private bool HookupCalendarEvents(MAPIFolder folder)
        {
            if(_folders.ContainsKey(folder.FolderPath))
                return false;
            _folders.Add(folder.FolderPath, folder);
            folder.BeforeItemMove += Calendar_BeforeItemMove;
            var items = folder.Items;
            items.ItemAdd += CalendarItems_ItemAdd;
            items.ItemChange += CalendarItems_ItemChange;
            _calendarItems.Add(items);
            return true;
        }
    }
}
