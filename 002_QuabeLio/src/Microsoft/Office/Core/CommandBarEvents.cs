/*
 * Declares the COM click-event signature for a command bar button; the handler can write its ref
 * CancelDefault flag back to the caller.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Core
{
    #region Enumerations
    public delegate void _CommandBarButtonEvents_ClickEventHandler([In][MarshalAs(UnmanagedType.Interface)] CommandBarButton Ctrl, [Out, In] ref bool CancelDefault); 
    #endregion

}
