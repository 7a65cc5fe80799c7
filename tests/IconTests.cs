/*
 * Tests UtilAPI.GetIconData against an icon file built by hand with three entries of different
 * sizes and bit depths. The checks cover decoded ARGB pixels, the reported colour count, a size
 * with no entry and an entry that runs past the end of the file.
 */
using System;
using System.IO;
using System.Windows.Media.Imaging;
using Xunit;

namespace zalsafen.Tests
{
    public class IconTests
    {
        /// <summary>An icon file: a 16x16 32-bit entry, a 15x15 24-bit entry (rows padded from 45
        /// to 48 bytes) and a 32x32 4-bit palette entry, all leaving ImageSize (and the palette its
        /// colour count) 0, as the format allows.</summary>
        private static string WriteIcon(bool truncated = false)
        {
            byte[] trueColor = Bitmap(16, 32, 16 * 16 * 4, 16 * 4);
            // Bottom row (stored first), second pixel: blue 0x10, green 0x20, red 0x30, alpha 0x80.
            Array.Copy(new byte[] { 0x10, 0x20, 0x30, 0x80 }, 0, trueColor, 40 + 4, 4);
            byte[] rgb = Bitmap(15, 24, 48 * 15, 4 * 15);
            // Second row from the bottom, first pixel: blue 0x11, green 0x22, red 0x33.
            Array.Copy(new byte[] { 0x11, 0x22, 0x33 }, 0, rgb, 40 + 48, 3);
            // Sixteen palette colours of 4 bytes make 64 bytes, and 32 rows of 16 bytes (32 pixels
            // at 4 bits) make 512.
            byte[] palette = Bitmap(32, 4, 16 * 4 + 16 * 32, 4 * 32);
            palette[40 + 4 + 2] = 0xFF;     // colour 1 is red
            // The high nibble is the first pixel, so the bottom row starts with colour 1 and then
            // colour 0.
            palette[40 + 64] = 0x10;        // bottom row: colour 1, then colour 0
            // Mask bits run from the most significant bit down, so 0x40 marks the second pixel.
            palette[40 + 64 + 512] = 0x40;  // the mask makes the second pixel transparent

            string path = Path.GetTempFileName();
            using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
            {
                // Icon directory header: reserved 0, type 1 for icon, then 3 entries.
                foreach (short field in new short[] { 0, 1, 3 })
                {
                    writer.Write(field);
                }
                // Image data starts after the 6-byte header and three 16-byte directory entries,
                // at 54.
                int offset = 6 + 3 * 16;
                foreach (byte[] image in new[] { trueColor, rgb, palette })
                {
                    int size = image == trueColor ? 16 : image == rgb ? 15 : 32;
                    // Width, height, a colour count of 0 and a reserved byte.
                    writer.Write(new byte[] { (byte)size, (byte)size, 0, 0 });
                    writer.Write((short)1);
                    writer.Write((short)(image == trueColor ? 32 : image == rgb ? 24 : 4));
                    writer.Write(image.Length);
                    writer.Write(offset);
                    offset += image.Length;
                }
                writer.Write(trueColor);
                writer.Write(rgb);
                // Only the last entry is cut to 100 bytes, while its directory entry still claims
                // the full length.
                writer.Write(truncated ? palette[..100] : palette);
            }
            return path;
        }

        private static byte[] Bitmap(int width, int bitsPerPixel, int imageBytes, int maskBytes)
        {
            byte[] image = new byte[40 + imageBytes + maskBytes];
            BitConverter.GetBytes(40).CopyTo(image, 0);
            BitConverter.GetBytes(width).CopyTo(image, 4);
            // Icon bitmaps give twice the height because the colour image and the AND mask are
            // counted together.
            BitConverter.GetBytes(width * 2).CopyTo(image, 8);
            BitConverter.GetBytes((short)1).CopyTo(image, 12);
            BitConverter.GetBytes((short)bitsPerPixel).CopyTo(image, 14);
            return image;
        }

        [Fact]
        public void GetIconDataDecodesATrueColourAndAPaletteEntry()
        {
            string path = WriteIcon();

            IconData trueColor = UtilAPI.GetIconData(path, 16);
            IconData palette = UtilAPI.GetIconData(path, 32);

            Assert.Equal(32, trueColor.ColorCount);
            int[] pixels = ((WriteableBitmap)trueColor.Icon).Pixels;
            Assert.Equal(16 * 16, pixels.Length);
            // The bottom row is stored first, so it becomes row 15 of the top-down pixels. Its
            // first pixel is all zero, alpha included.
            Assert.Equal(unchecked((int)0x80302010), pixels[15 * 16 + 1]);
            Assert.Equal(0, pixels[15 * 16]);

            pixels = ((WriteableBitmap)UtilAPI.GetIconData(path, 15).Icon).Pixels;
            // 24-bit pixels get alpha 0xFF. The second row from the bottom is row 13.
            Assert.Equal(unchecked((int)0xFF332211), pixels[13 * 15]);

            Assert.Equal(4, palette.ColorCount);
            pixels = ((WriteableBitmap)palette.Icon).Pixels;
            Assert.Equal(unchecked((int)0xFFFF0000), pixels[31 * 32]);
            Assert.Equal(0, pixels[31 * 32 + 1]);
            // The top-left pixel is colour 0, black, and it is opaque because its mask bit is
            // clear.
            Assert.Equal(unchecked((int)0xFF000000), pixels[0]);

            Assert.Null(UtilAPI.GetIconData(path, 48));
        }

        [Fact]
        public void GetIconDataRefusesAnEntryLongerThanTheFile()
        {
            string path = WriteIcon(truncated: true);

            Exception ex = Assert.Throws<Exception>(() => UtilAPI.GetIconData(path, 32));
            Assert.StartsWith("Invalid icon data length", ex.Message);
            // A bad length fails only for the entry that is asked for.
            Assert.NotNull(UtilAPI.GetIconData(path, 16));
        }
    }
}
