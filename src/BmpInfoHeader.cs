using System;
using System.IO;

namespace zalsafen
{
    #region Bitmap Info Header
    /// <summary>
    /// The 40-byte BITMAPINFOHEADER that starts each non-PNG image of an icon. Its Height covers
    /// both the colour bitmap and the AND mask, so it is twice the image height.
    /// </summary>
    class BmpInfoHeader
    {
        private const int _SIZE = 40;

        public int Width { get; set; }
        public int Height { get; set; }
        public short BitsPerPixel { get; set; }
        public int Compression { get; set; }
        public int ImageSize { get; set; }
        public int ColorCount { get; set; }

        /// <summary>
        /// Fills the structure from the icon image data stream
        /// </summary>
        /// <param name="stream">The icon image data stream, at the start of the header</param>
        /// <returns>Filled BmpInfoHeader structure</returns>
        public static BmpInfoHeader FillFromStream(Stream stream)
        {
            byte[] buffer = new byte[_SIZE];
            BmpInfoHeader infoHeader = new BmpInfoHeader();

            stream.Read(buffer, 0, _SIZE);

            infoHeader.Width = BitConverter.ToInt32(buffer, 4);
            infoHeader.Height = BitConverter.ToInt32(buffer, 8);
            infoHeader.BitsPerPixel = BitConverter.ToInt16(buffer, 14);
            infoHeader.Compression = BitConverter.ToInt32(buffer, 16);
            infoHeader.ImageSize = BitConverter.ToInt32(buffer, 20);
            infoHeader.ColorCount = BitConverter.ToInt32(buffer, 32);

            // The format allows 0 for an uncompressed image: the size is then the rows, each
            // padded to 4 bytes, of the colour bitmap (half of Height).
            if (infoHeader.ImageSize == 0)
            {
                int rowBytes = (infoHeader.Width * infoHeader.BitsPerPixel + 31) / 32 * 4;
                infoHeader.ImageSize = rowBytes * (infoHeader.Height / 2);
            }
            // 0 colours in a palette image means all that its bits can index.
            if (infoHeader.ColorCount == 0 && infoHeader.BitsPerPixel <= 8)
            {
                infoHeader.ColorCount = 1 << infoHeader.BitsPerPixel;
            }

            return infoHeader;
        }//method FillFromStream
    }
    #endregion
}
