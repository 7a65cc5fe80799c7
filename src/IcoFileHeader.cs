using System;
using System.IO;

namespace zalsafen
{
    #region ICO File Header
    /// <summary>
    /// The six-byte icon file header: reserved, type and image count, each a little-endian 16-bit
    /// value.
    /// </summary>
    class IcoFileHeader
    {
        private const int _SIZE = 6;

        public short Reserved { get; set; }
        public short IcoType { get; set; }

        public short Count { get; set; }


        /// <summary>
        /// fills the structure with the needed bytes from the stream
        /// </summary>
        /// <param name="stream">The icon binary data as a stream</param>
        /// <returns>IcoFileHeader structure</returns>
        public static IcoFileHeader FillFromStream(Stream stream)
        {
            byte[] buffer = new byte[_SIZE];
            IcoFileHeader iconHeader = new IcoFileHeader();

            // Reads from the current position and advances it, so this must run before the entries
            // are read.
            stream.Read(buffer, 0, _SIZE);

            iconHeader.Reserved = BitConverter.ToInt16(buffer, 0);
            iconHeader.IcoType = BitConverter.ToInt16(buffer, 2);
            iconHeader.Count = BitConverter.ToInt16(buffer, 4);

            return iconHeader;
        }//method FillFromStream
    }
    #endregion
}
