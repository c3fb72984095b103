/*
 * Watches Outlook for newly opened inspector windows and registers opened appointments with the
 * shared context, wrapped in VersionSpecificOutlookAppointmentItem. It subscribes on the main
 * thread because IntializeOnMainThread returns true. Any other item type has its COM reference
 * released right away. Exceptions are logged rather than thrown back into the Outlook event.
 */
using System;
using System.Runtime.InteropServices;
using QuabeLio.Booking;
using QuabeLio.Net;
using Microsoft.Office.Interop.Outlook;
using Exception = System.Exception;
using Inspector = Microsoft.Office.Interop.Outlook.Inspector;
using Tallerel;

namespace QuabeLio.Modules
{
    [InitializationOrder(Int32.MaxValue)]
    public class NewInspectorModule : TallerelAddInModule<ThisAddIn>
    {
        public NewInspectorModule(ITallerelHttpSession session) : base(session) { }

        public override bool IntializeOnMainThread
        {
            get { return true; }
        }

        protected override InitializationResult DoInitialization()
        {
            AddIn.Application.Inspectors.NewInspector += Inspectors_NewInspector;
            return InitializationResult.OK;
        }

        private void Inspectors_NewInspector(Inspector inspector)
        {
            try
            {
                var item = inspector.CurrentItem;
                // An appointment is not released here; it is passed into the wrapper that is added
                // to the context.
                if (item is AppointmentItem)
                {
                    Context.AddAppointmentItem(new VersionSpecificOutlookAppointmentItem(item as AppointmentItem, Context, true));
                }
                else if (item is MailItem)
                {
                    // Mail and all other items get the same release, because the reference came
                    // from CurrentItem and nothing else in this method keeps it.
                    if (item.IsComObject()) Marshal.ReleaseComObject(item);
                }
                else
                {
                    if (item.IsComObject()) Marshal.ReleaseComObject(item);
                }
            }
            catch (Exception e)
            {
                Log.Error(UncategorizedLogEvents.Uncategorized_733, "Unexpected exception occurred when opening inspector", e);
            }
        }
    }
}
