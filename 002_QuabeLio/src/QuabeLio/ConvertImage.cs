/*
 * Converts a System.Drawing image or icon into an OLE picture that Office command bar buttons
 * accept, by inheriting AxHost to reach its protected static conversion helper; icons are first
 * turned into bitmaps.
 */
using System;
using System.Drawing;

namespace QuabeLio
{
    /// <summary>
    /// http://www.add-in-express.com/creating-addins-blog/2014/06/03/images-ribbons-cs/
    /// </summary>
    public sealed class ConvertImage : System.Windows.Forms.AxHost
    {
        private ConvertImage() : base(null) { }

        public static stdole.IPictureDisp Convert(System.Drawing.Image image)
        {
            return (stdole.IPictureDisp)(GetIPictureDispFromPicture(image));
        }

        public static stdole.IPictureDisp Convert(System.Drawing.Icon icon)
        {
            return Convert(icon.ToBitmap());
        }
    }
}
