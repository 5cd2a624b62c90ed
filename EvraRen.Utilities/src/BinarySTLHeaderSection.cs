using System;
using System.IO;
using System.Text;

namespace EvraRen.Utilities
{
    /// <summary>
    /// The start of a binary STL file: an 80-byte header text and the triangle count.
    /// </summary>
    public sealed class BinarySTLHeaderSection
    {
        public const int HeaderLength = 80;

        public BinarySTLHeaderSection(string header, uint triangleCount)
        {
            Header = header ?? string.Empty;
            TriangleCount = triangleCount;
        }

        public string Header { get; private set; }

        public uint TriangleCount { get; private set; }

        public static BinarySTLHeaderSection FromBinary(BinaryReader reader)
        {
            var header = reader.ReadBytes(HeaderLength);
            if (header.Length != HeaderLength) throw new EndOfStreamException("The STL header is incomplete.");

            return new BinarySTLHeaderSection(Encoding.ASCII.GetString(header), reader.ReadUInt32());
        }

        /// <summary>
        /// Writes the header cut or padded with spaces to 80 bytes, then the count.
        /// </summary>
        public void SaveData(BinaryWriter writer)
        {
            var header = Encoding.ASCII.GetBytes(Header.PadRight(HeaderLength));
            writer.Write(header, 0, HeaderLength);
            writer.Write(TriangleCount);
        }
    }
}
