/*
 * Inspector event signatures: one announces a new inspector window, while the others carry no
 * arguments beyond the event itself.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    #region Interfaces
    public delegate void InspectorsEvents_NewInspectorEventHandler([In][MarshalAs(UnmanagedType.Interface)] Inspector Inspector);

    public delegate void InspectorEvents_10_ActivateEventHandler();
    public delegate void InspectorEvents_10_DeactivateEventHandler();

    public delegate void InspectorEvents_CloseEventHandler(); 
    #endregion

}
