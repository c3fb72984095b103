/*
 * Binds the COM language-settings object. Its single indexer, exposed to other .NET languages
 * under the name LanguageID, takes a kind of language setting from the enumeration and returns its
 * integer identifier.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Core
{
    #region Enumerations
    public enum MsoAppLanguageID
    {
        msoLanguageIDInstall = 1,
        msoLanguageIDUI = 2,
        msoLanguageIDHelp = 3,
        msoLanguageIDExeMode = 4,
        msoLanguageIDUIPrevious = 5,
    } 
    #endregion

    #region Interfaces
    [Guid("000C0353-0000-0000-C000-000000000046")]
    [ComImport]
    public interface LanguageSettings : _IMsoDispObj
    {

      [DispId(1)]
      [IndexerName("LanguageID")]
      int this[[In] MsoAppLanguageID Id] { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1)] get; }
    }
    #endregion

}
