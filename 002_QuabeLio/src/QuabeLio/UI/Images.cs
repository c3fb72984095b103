/*
 * Supplies the ribbon and button pictures as empty bitmaps and builds the add-in icon from bytes
 * written in memory.
 */
using System.Drawing;
using System.IO;

namespace QuabeLio.UI
{
    /// <summary>Blank placeholder pictures, drawn in code.</summary>
    public static class Images
    {
        /// <summary>
        /// Each access creates a new bitmap, so every caller gets its own instance to dispose.
        /// </summary>
        public static Image AddBookingsImage { get { return new Bitmap(16, 16); } }
        public static Image AddBookingsRibbonImage { get { return new Bitmap(32, 32); } }
        public static Image AlertRibbonImage { get { return new Bitmap(32, 32); } }
        public static Image EditBookingsRibbonImage { get { return new Bitmap(32, 32); } }

        /// <summary>A transparent 16x16 icon (an .ico image of one 32-bit bitmap built in memory).</summary>
        public static Icon TallerelIcon
        {
            get
            {
                // For 16 pixels, pixelBytes is 16 × 16 × 4 = 1024 and maskBytes is 16 × 4 = 64;
                // their sum is written as the image size.
                const int size = 16, pixelBytes = size * size * 4, maskBytes = size * 4;
                var stream = new MemoryStream();
                var writer = new BinaryWriter(stream);
                writer.Write((short)0); writer.Write((short)1); writer.Write((short)1);                   // icon directory, one image
                writer.Write((byte)size); writer.Write((byte)size); writer.Write((short)0);               // width, height, colours
                writer.Write((short)1); writer.Write((short)32); writer.Write(40 + pixelBytes + maskBytes); writer.Write(22);
                writer.Write(40); writer.Write(size); writer.Write(size * 2); writer.Write((short)1);     // BITMAPINFOHEADER
                writer.Write((short)32); writer.Write(0); writer.Write(pixelBytes + maskBytes);
                writer.Write(0); writer.Write(0); writer.Write(0); writer.Write(0);
                writer.Write(new byte[pixelBytes + maskBytes]);
                // The stream is rewound so Icon reads from the first header byte.
                stream.Position = 0;
                return new Icon(stream);
            }
        }
    }
}
