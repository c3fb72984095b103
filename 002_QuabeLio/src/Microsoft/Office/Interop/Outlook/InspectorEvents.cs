using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    #region Interfaces
    /// <summary>
    /// Raised when a new inspector window opens on an item.
    /// </summary>
    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.InspectorsEvents_NewInspectorEventHandler")]
    public delegate void InspectorsEvents_NewInspectorEventHandler([In][MarshalAs(UnmanagedType.Interface)] Inspector Inspector);

    /// <summary>
    /// Raised when the inspector window gains focus.
    /// </summary>
    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.InspectorEvents_10_ActivateEventHandler")]
    public delegate void InspectorEvents_10_ActivateEventHandler();
    /// <summary>
    /// Raised when the inspector window loses focus.
    /// </summary>
    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.InspectorEvents_10_DeactivateEventHandler")]
    public delegate void InspectorEvents_10_DeactivateEventHandler();

    /// <summary>
    /// Raised when the inspector closes; it carries no Cancel, so the close cannot be stopped here.
    /// </summary>
    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.InspectorEvents_CloseEventHandler")]
    public delegate void InspectorEvents_CloseEventHandler(); 
    #endregion

}
