using System.Runtime.InteropServices;

namespace Microsoft.Office.Core
{
    #region Enumerations
    /// <summary>
    /// Size of a ribbon control; the numbers must match the values the host expects.
    /// </summary>
    [TypeIdentifier("2df8d04c-5bfa-101b-bde5-00aa0044de52", "Microsoft.Office.Core.RibbonControlSize")]
    public enum RibbonControlSize
    {
        RibbonControlSizeRegular = 0,
        RibbonControlSizeLarge = 1,
    }
    #endregion

}
