/*
 * Declares COM interop bindings for command bars: an enumeration of control kinds, plus interfaces
 * for a bar, its control collection and popup controls. A caller reads a bar's Controls
 * collection, then adds controls with Add or finds one with FindControl. A popup is itself a
 * control with its own nested Controls collection, so menus nest by repeating the same Add call on
 * the popup. The runtime dispatches every member to the COM object through its DispId, so the
 * managed side has no bodies and the Guid and DispId values must match the COM type library.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Core
{
    #region Enumerations
    /// <summary>
    /// Control kinds cross the COM boundary as their integer values, so each explicit number must
    /// stay exactly as written.
    /// </summary>
    public enum MsoControlType
    {
        msoControlCustom = 0,
        msoControlButton = 1,
        msoControlEdit = 2,
        msoControlDropdown = 3,
        msoControlComboBox = 4,
        msoControlButtonDropdown = 5,
        msoControlSplitDropdown = 6,
        msoControlOCXDropdown = 7,
        msoControlGenericDropdown = 8,
        msoControlGraphicDropdown = 9,
        msoControlPopup = 10,
        msoControlGraphicPopup = 11,
        msoControlButtonPopup = 12,
        msoControlSplitButtonPopup = 13,
        msoControlSplitButtonMRUPopup = 14,
        msoControlLabel = 15,
        msoControlExpandingGrid = 16,
        msoControlSplitExpandingGrid = 17,
        msoControlGrid = 18,
        msoControlGauge = 19,
        msoControlGraphicCombo = 20,
        msoControlPane = 21,
        msoControlActiveX = 22,
        msoControlSpinner = 23,
        msoControlLabelEx = 24,
        msoControlWorkPane = 25,
        msoControlAutoCompleteCombo = 26,
    } 
    #endregion

    #region Interfaces
    /// <summary>
    /// Collection of controls on a bar or popup. DefaultMember Item lets late-bound callers index
    /// it directly, and IEnumerable lets it be walked with foreach.
    /// </summary>
    [Guid("000C0306-0000-0000-C000-000000000046")]
    [DefaultMember("Item")]
    [ComImport]
    public interface CommandBarControls : _IMsoDispObj, IEnumerable
    {

      /// <summary>
      /// Every argument is an optional VARIANT. An argument left out reaches COM as missing rather
      /// than null, so the COM object applies its own default for it.
      /// </summary>
      [DispId(1610809344)]
      [return: MarshalAs(UnmanagedType.Interface)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      CommandBarControl Add([In][Optional][MarshalAs(UnmanagedType.Struct)] object Type, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Id, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Parameter, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Before, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Temporary);

      /// <summary>
      /// Read-only number of controls currently in the collection.
      /// </summary>
      [DispId(1610809345)]
      int Count { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1610809345)] get; }
    }

    /// <summary>
    /// A single command bar; it inherits the accessibility dispatch interface, so it can also be
    /// used through that base.
    /// </summary>
    [Guid("000C0304-0000-0000-C000-000000000046")]
    [ComImport]
    public interface CommandBar : _IMsoOleAccDispObj
    {

      [DispId(1610874883)]
      CommandBarControls Controls { [return: MarshalAs(UnmanagedType.Interface)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1610874883)] get; }

      /// <summary>
      /// Search criteria are optional VARIANTs, so a call can filter by Tag alone and leave Type
      /// and Id missing.
      /// </summary>
      [DispId(1610874887)]
      [return: MarshalAs(UnmanagedType.Interface)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      CommandBarControl FindControl([In][Optional][MarshalAs(UnmanagedType.Struct)] object Type, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Id, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Tag, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Visible, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Recursive);
    }

    /// <summary>
    /// Because a popup derives from the control interface, a control returned by Add or FindControl
    /// can be cast to it to reach its nested Controls.
    /// </summary>
    [Guid("000C030A-0000-0000-C000-000000000046")]
    [ComImport]
    public interface CommandBarPopup : CommandBarControl
    {

      /// <summary>
      /// Text shown on the popup, read and written as a BSTR.
      /// </summary>
      [DispId(1610874883)]
      string Caption { [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1610874883)] get; [DispId(1610874883)] [param: In, MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }

      [DispId(1610940417)]
      CommandBarControls Controls { [return: MarshalAs(UnmanagedType.Interface)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1610940417)] get; }

      /// <summary>
      /// Free-form string kept on the control; it is the same value that the Tag criterion of
      /// FindControl matches against.
      /// </summary>
      [DispId(1610874915)]
      string Tag { [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1610874915)] get; [DispId(1610874915)] [param: In, MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set; }
    }
    #endregion

}
