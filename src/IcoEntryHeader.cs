using System;
using System.IO;

namespace zalsafen
{
    #region Icon Entry Structure
    /// <summary>
    /// This Structure holds the info for images in a multi-image icon file
    /// </summary>
    class IcoEntryHeader
    {
        /// <summary>
        /// A 16-byte directory entry. Count entries follow the file header, one per image.
        /// </summary>
        private const int _SIZE = 16;

        public byte Width { get; set; }
        public byte Height { get; set; }
        public byte ColorCount { get; set; }
        public byte NA1 { get; set; }
        public short Planes { get; set; }
        public short BitCount { get; set; }
        public int BytesInRes { get; set; }
        public int ImageOffset { get; set; }

        /// <summary>
        /// Fills the structure from the icon image data stream
        /// </summary>
        /// <param name="stream">The icon image data stream</param>
        /// <returns>Filed IcoEntryHeader structure</returns>
        public static IcoEntryHeader FillFromStream(Stream stream)
        {
            byte[] buffer = new byte[_SIZE];
            IcoEntryHeader entryHeader = new IcoEntryHeader();

            stream.Read(buffer, 0, _SIZE);

            // Width and height are single bytes; in the icon format a 0 means 256.
            entryHeader.Width = buffer[0];
            entryHeader.Height = buffer[1];
            entryHeader.ColorCount = buffer[2];
            entryHeader.NA1 = buffer[3];
            entryHeader.Planes = BitConverter.ToInt16(buffer, 4);
            entryHeader.BitCount = BitConverter.ToInt16(buffer, 6);
            // BytesInRes is the length of the image data, and ImageOffset is its position from the
            // start of the file.
            entryHeader.BytesInRes = BitConverter.ToInt32(buffer, 8);
            entryHeader.ImageOffset = BitConverter.ToInt32(buffer, 12);

            return entryHeader;
        }//method FillFromStream
    }
    #endregion
}
