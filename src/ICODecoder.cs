/*
 * Reads Windows ICO data from a stream and turns it into images. The file header and the 16-byte
 * directory entries come first. Each entry gives an IconData its size, where a stored 0 means 256.
 * DecodeBMP then seeks to an entry's image and either loads an embedded PNG (width 0) or parses a
 * BITMAPINFOHEADER with uncompressed 24-bit, 32-bit or palette pixels of at most 8 bits, taking
 * transparency from the 1-bit mask or the 32-bit alpha byte. EnsureAvailable and EnsurePixelData
 * throw before buffers are allocated when the lengths the header claims cannot fit.
 */
using System;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;

namespace zalsafen
{
    public class ICODecoder
    {
        /// <summary>
        ///     Primitive extraction of header from an ICO formatted stream.
        /// </summary>
        /// <param name="stream">Stream which contains an ICO format.</param>
        public static IconData[] Decode(Stream stream)
        {
            // Icon header
            IcoFileHeader fileHeader = IcoFileHeader.FillFromStream(stream);
            // Each directory entry is 16 bytes, so this rejects a count larger than the rest of
            // the stream; the long cast keeps the product from overflowing int.
            EnsureAvailable(stream, (long)fileHeader.Count * 16);
            IcoEntryHeader[] entryHeaders = new IcoEntryHeader[fileHeader.Count];
            IconData[] icons = new IconData[fileHeader.Count];

            for (int i = 0; i < fileHeader.Count; i++)
            {
                entryHeaders[i] = IcoEntryHeader.FillFromStream(stream);
                
                icons[i] = new IconData();
                icons[i].Height = entryHeaders[i].Height == 0 ? 256 : entryHeaders[i].Height;
                icons[i].Width = entryHeaders[i].Width == 0 ? 256 : entryHeaders[i].Width;
            }

            // All entries are read before any image is decoded, because DecodeBMP seeks away from
            // the directory.
            for (int i = 0; i < fileHeader.Count; i++)
            {
                icons[i].Icon = DecodeBMP(entryHeaders[i], stream, icons[i]);
            }

            return icons;
        }

        public static IconData DecodeIcon(Stream stream, int iconSize)
        {
            // Icon header
            IcoFileHeader fileHeader = IcoFileHeader.FillFromStream(stream);
            EnsureAvailable(stream, (long)fileHeader.Count * 16);
            IcoEntryHeader[] entryHeaders = new IcoEntryHeader[fileHeader.Count];
            IconData[] icons = new IconData[fileHeader.Count];
            
            int iFind = -1;
            for (int i = 0; i < fileHeader.Count; i++)
            {
                entryHeaders[i] = IcoEntryHeader.FillFromStream(stream);
                
                icons[i] = new IconData();
                icons[i].Height = entryHeaders[i].Height == 0 ? 256 : entryHeaders[i].Height;
                icons[i].Width = entryHeaders[i].Width == 0 ? 256 : entryHeaders[i].Width;

                // Only the width is compared, and the last matching entry wins. Only that entry is
                // decoded, and null is returned when no width matches.
                if (icons[i].Width == iconSize)
                {
                    iFind = i;
                }
            }
            if (iFind != -1)
            {
                icons[iFind].Icon = DecodeBMP(entryHeaders[iFind], stream, icons[iFind]);
                return icons[iFind];
            }
            else
            {
                return null;
            }
        }

        internal static BitmapSource DecodeBMP(IcoEntryHeader eHeader, Stream stream, IconData iconData)
        {
            BitmapSource result = null;

            // Seeking requires a seekable stream.
            stream.Seek(eHeader.ImageOffset, SeekOrigin.Begin);

            if (eHeader.Width == 0)
            {
                // this is a high resolution icon, so it holds an entire PNG
                BitmapImage png = new BitmapImage();

                // read the entire icon into memory and then into a BitmapImage
                EnsureAvailable(stream, eHeader.BytesInRes);
                byte[] buffer = new byte[eHeader.BytesInRes];
                
                stream.Read(buffer, 0, eHeader.BytesInRes);

                MemoryStream mem = new MemoryStream(buffer);
                
                png.SetSource(mem);

                result = png;
                // PNG entries always report 24, whatever the PNG's actual depth.
                iconData.ColorCount = 24;
            }
            else
            {
                // read the 'BITMAPINFOHEADER' from the stream
                BmpInfoHeader info = BmpInfoHeader.FillFromStream(stream);
                
                int wordBounds = GetWordBounds(eHeader.Width) * eHeader.Height;
                byte[] alphaMask = new byte[wordBounds];

                // store the bits per pixel to be put into the IconData structure.
                iconData.ColorCount = info.BitsPerPixel;

                // 24-bit images take transparency from the mask that follows the pixels; 32-bit
                // images carry alpha in each pixel's fourth byte, so no mask is read.
                if (info.Compression == 0 && (info.BitsPerPixel == 24 || info.BitsPerPixel == 32))
                {
                    EnsureAvailable(stream, info.ImageSize);
                    EnsurePixelData(info);
                    byte[] buffer = new Byte[info.ImageSize];
					
                    // image data
                    stream.Read(buffer, 0, info.ImageSize);

                    if (info.BitsPerPixel == 24)
                    {
                        // alpha channel
                        stream.Read(alphaMask, 0, wordBounds);
                    }

                    result = ReadTrueColorBitBmp(buffer, info, info.BitsPerPixel / 8, alphaMask).GetWriteableBitmap();
                }

                else if (info.Compression == 0 && info.BitsPerPixel <= 8)
                {
                    // Each palette entry is 4 bytes in blue, green, red, reserved order.
                    int colorCount = info.ColorCount * 4;
                    EnsureAvailable(stream, (long)info.ColorCount * 4);
                    byte[] buffer = new Byte[colorCount];

                    // color table
                    stream.Read(buffer, 0, colorCount);
                    Color[] palette = FillColorPalette(buffer, info.ColorCount);

                    // image data
                    EnsureAvailable(stream, info.ImageSize);
                    EnsurePixelData(info);
                    buffer = new Byte[info.ImageSize];
                    stream.Read(buffer, 0, info.ImageSize);

                    // alpha channel
                    stream.Read(alphaMask, 0, wordBounds);

                    result = ReadPaletteBmp(buffer, palette, info, info.BitsPerPixel, alphaMask).GetWriteableBitmap();
                }
                else
                {
                    throw new Exception("Unsupported format (compression: " +
                        info.Compression + ", Bits per pixel: " +
                        info.BitsPerPixel + ")");
                }
            }

            return result;
        }

        private static void EnsureAvailable(Stream stream, long length)
        {
            // A negative length, such as one from a signed header field, fails the check just as
            // an over-long one does.
            if (length < 0 || length > stream.Length - stream.Position)
                throw new Exception("Invalid icon data length: " + length);
        }

        private static void EnsurePixelData(BmpInfoHeader info)
        {
            // Rows are rounded up to whole bytes: width 13 at 4 bits gives (52+7)/8 = 7 bytes. The
            // height is halved because an icon bitmap's height covers both the color image and the
            // mask.
            long rowBytes = ((long)info.Width * (long)info.BitsPerPixel + 7) / 8;
            if (info.Width <= 0 || info.Height <= 0 || rowBytes * (info.Height / 2) > info.ImageSize)
                throw new Exception("Invalid bitmap dimensions (width: " +
                    info.Width + ", height: " + info.Height + ")");
        }

        private static Color[] FillColorPalette(byte[] buffer, int count)
        {
            Color[] palette = new Color[count];
            
            int index;
            byte alpha;
            for (int i = 0; i < count; i++)
            {
                index = i * 4;
                alpha = buffer[index + 3];

                // A reserved byte of 0 is treated as fully opaque.
                palette[i] = Color.FromArgb(alpha == 0 ? (byte)255 : alpha, buffer[index + 2], buffer[index + 1], buffer[index]);
            }

            return palette;
        }

        private static byte GetAlpha(int index, byte[] mask)
        {
            // Mask bits run most-significant first: index 10 is byte 1, bit 0x20. A set bit means
            // transparent, so alpha 0.
            int i1 = index/8;
            int i2 = index%8;

            byte[] mask2 = new byte[] {0x80 /* 10000000 */, 0x40 /* 01000000 */, 0x20 /* 00100000 */, 0x10/* 00010000 */,
                                       0x8 /* 00001000 */, 0x4  /* 00000100 */, 0x2  /* 00000010 */, 0x1  /* 00000001 */};
            var isTransparent = mask[i1] & mask2[i2];

            return isTransparent > 0 ? (byte) 0 : (byte) 255;
        }

        private static int GetWordBounds(int width)
        {
            // Gives the bits in one mask row, padded to 32: width 20 gives 32 and width 40 gives
            // 64.
            return ((width + 31) / 32) * sizeof(uint) * 8;
        }

        private static Texture ReadPaletteBmp(byte[] buffer, Color[] palette, BmpInfoHeader header, int bpp, byte[] alphaMask)
        {
            // Pixels per byte: 1 at 8 bits, 2 at 4 bits, 8 at 1 bit.
            int bppProcessed = 8 / (bpp);

            int lineBytes = (header.Width + bppProcessed - 1) / bppProcessed;
            int height = header.Height / 2;

            // Rows are padded to 4 bytes: 7 bytes of data get 1 extra byte, making 8.
            int lineExtra = (lineBytes % 4);
            // Low-bit mask for one pixel; at 4 bits this is 0x0F.
            int bppMask = 0xFF >> (8 - bpp);
            int index;

            if (lineExtra != 0)
                lineExtra = 4 - lineExtra;

            int globalIndex;
            int i;
            int realY;
            Color color;
            byte alpha;
            int wordBounds = GetWordBounds(header.Width);

            Texture texture = new Texture(header.Width, height);

            for (int y = 0; y < height; y++)
            {
                globalIndex = y * (lineBytes + lineExtra);

                for (int x = 0; x < lineBytes; x++)
                {
                    index = globalIndex + x;
                    i = x * bppProcessed;

                    // BMP rows are stored bottom-up, so file row y is drawn at height-y-1.
                    realY = height - y - 1;

                    // Stops at the image width so the unused bits of a row's last byte are
                    // skipped.
                    for (int j2 = 0; j2 < bppProcessed && (i + j2) < header.Width; j2++)
                    {
                        // Shift binds tighter than &, and pixels start at the high bits: at 4
                        // bits, j2 0 shifts by 4 for the high nibble and j2 1 shifts by 0 for the
                        // low nibble.
                        color = palette[buffer[index] >> 8 - bpp - j2 * bpp & (bppMask)];
                        // The mask is indexed by file row y, not realY, because the mask is stored
                        // bottom-up as well.
                        alpha = GetAlpha(y * wordBounds + i + j2, alphaMask);

                        texture.SetPixel(realY, i + j2, color.R, color.G, color.B, alpha);
                    }
                }
            }

            return texture;
        }

		private static Texture ReadTrueColorBitBmp(byte[] buffer, BmpInfoHeader header, int bpp, byte[] alphaMask)
		{
			// Row padding to 4 bytes: width 5 at 3 bytes is 15 bytes, so 1 extra byte makes 16.
			int extraBytes = (header.Width * bpp) % 4;
			int imgIndex = 0;
			int index;
			int height = header.Height / 2;
			byte alpha;
			int wordBounds = GetWordBounds(header.Width);
            Texture texture = new Texture(header.Width, height);
			
			if (extraBytes != 0)
				extraBytes = 4 - extraBytes;
			
			for (int i = 0; i < height; i++)
			{
				imgIndex = i * ((header.Width * bpp) + extraBytes);

				for (int j = 0; j < header.Width; j++)
				{
					index = imgIndex + j * bpp;
					int realY = height - i - 1;

					if (index >= buffer.Length)
					{
						HtmlPage.Window.Alert("Error - outside of bounds and not sure why");
					}
					if (bpp == 4)
					{
						// The fourth byte of a 32-bit pixel is its alpha; 24-bit pixels use the
						// mask instead.
						alpha = buffer[index + 3];
					}
					else
					{
						alpha = GetAlpha(i * wordBounds + j, alphaMask);
					}
                    // Pixel bytes are stored blue, green, red, so they are passed in reverse.
                    texture.SetPixel(realY, j, buffer[index + 2], buffer[index + 1], buffer[index], alpha);
				}
			}


			return texture;
		}
    }
}
