/*
 * Declares Outlook COM bindings for a new-explorer callback, an attachment collection and an
 * address entry. An address entry ties an address string to its session and exposes several views
 * of the same entry: contact, Exchange user, free/busy text and a property accessor. The runtime
 * forwards each member to the COM object through its DispId, so the Guid and DispId values must
 * match Outlook's type library exactly.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    #region Enumerations
    /// <summary>
    /// Handler raised when a new explorer window opens; the explorer arrives as a COM interface
    /// pointer.
    /// </summary>
    public delegate void ExplorersEvents_NewExplorerEventHandler([In][MarshalAs(UnmanagedType.Interface)] Explorer Explorer); 
    #endregion

    #region Interfaces

    /// <summary>
    /// DefaultMember Item allows late-bound indexing of attachments, and IEnumerable allows foreach
    /// over them.
    /// </summary>
    [Guid("0006303C-0000-0000-C000-000000000046")]
    [DefaultMember("Item")]
    [ComImport]
    public interface Attachments : System.Collections.IEnumerable
    {
        /// <summary>
        /// Source is the only required argument. Type, Position and DisplayName are optional
        /// VARIANTs and are sent as missing when omitted.
        /// </summary>
        [DispId(101)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        Attachment Add([In][MarshalAs(UnmanagedType.Struct)] object Source, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Type, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Position, [In][Optional][MarshalAs(UnmanagedType.Struct)] object DisplayName);
    }

    [Guid("0006304B-0000-0000-C000-000000000046")]
    [ComImport]
    public interface AddressEntry
    {
        /// <summary>
        /// Read-only session the entry belongs to.
        /// </summary>
        [DispId(61451)]
        NameSpace Session { [return: MarshalAs(UnmanagedType.Interface)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(61451)] get; }

        [DispId(12291)]
        string Address { [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(12291)] get; [DispId(12291)] [param: MarshalAs(UnmanagedType.BStr)] [param: In] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }

        /// <summary>
        /// Returns free/busy information as a BSTR in which each character covers MinPerChar
        /// minutes from Start. For example, MinPerChar of 30 gives two characters per hour, so 48
        /// characters for one day.
        /// </summary>
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(774)]
        string GetFreeBusy([In] DateTime Start, [In] int MinPerChar, [In][Optional][MarshalAs(UnmanagedType.Struct)] object CompleteFormat);

        /// <summary>
        /// Returns the entry viewed as a contact item.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(64240)]
        ContactItem GetContact();
        
        /// <summary>
        /// Read-only classification of the entry; it helps tell which of GetContact or
        /// GetExchangeUser applies.
        /// </summary>
        [DispId(14592)]
        OlDisplayType DisplayType { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(14592)] get; }
        
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(64241)]
        ExchangeUser GetExchangeUser();
        
        /// <summary>
        /// Gives access to properties of the entry that this interface does not declare directly.
        /// </summary>
        [DispId(64253)]
        PropertyAccessor PropertyAccessor { [return: MarshalAs(UnmanagedType.Interface)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(64253)] get; }
        
        /// <summary>
        /// Name and Type below are readable and writable strings marshalled as BSTR.
        /// </summary>
        [DispId(12289)]
        string Name { [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(12289)] get; [DispId(12289)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [param: MarshalAs(UnmanagedType.BStr), In] set; }
        
        [DispId(12290)]
        string Type { [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(12290)] get; [DispId(12290)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [param: MarshalAs(UnmanagedType.BStr), In] set; }
    }
    #endregion

}
