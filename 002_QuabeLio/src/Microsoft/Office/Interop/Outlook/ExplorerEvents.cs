/*
 * Explorer event signatures for before a folder switch and before an item paste. Each handler gets
 * a ref Cancel flag, and the paste handler also gets the clipboard content by reference.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    #region Interfaces
    public delegate void ExplorerEvents_10_BeforeFolderSwitchEventHandler([In][MarshalAs(UnmanagedType.IDispatch)] object NewFolder, [Out, In] ref bool Cancel);
    public delegate void ExplorerEvents_10_BeforeItemPasteEventHandler([In][MarshalAs(UnmanagedType.Struct)] ref object ClipboardContent, [In][MarshalAs(UnmanagedType.Interface)] MAPIFolder Target, [Out, In] ref bool Cancel); 
    #endregion

}
