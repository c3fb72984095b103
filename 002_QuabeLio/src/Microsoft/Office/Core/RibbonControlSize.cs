/*
 * Enumerates the two ribbon control sizes: regular is 0 and large is 1.
 */
using System.Runtime.InteropServices;

namespace Microsoft.Office.Core
{
    #region Enumerations
    public enum RibbonControlSize
    {
        RibbonControlSizeRegular = 0,
        RibbonControlSizeLarge = 1,
    }
    #endregion

}
