/*
 * Item event signatures: a property change passes the changed property's name, while open and
 * close pass a ref Cancel flag.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    #region Interfaces
    public delegate void ItemEvents_10_PropertyChangeEventHandler([In][MarshalAs(UnmanagedType.BStr)] string Name);
    
    public delegate void ItemEvents_10_OpenEventHandler([Out, In] ref bool Cancel);
    public delegate void ItemEvents_10_CloseEventHandler([Out, In] ref bool Cancel); 
    #endregion

}
