using System.IO;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons.Ico
{
    /// <summary>
    /// The start of a PNG image: its signature and the width and height of its IHDR chunk.
    /// </summary>
    public struct PngImageHeader
    {
        private static readonly byte[] Signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };

        public int Width { get; set; }

        public int Height { get; set; }

        /// <summary>
        /// Reads the header; false when the data is not a PNG image.
        /// </summary>
        public bool Read(Stream input)
        {
            var header = new byte[24];
            if (input.Read(header, 0, header.Length) != header.Length)
            {
                return false;
            }

            for (int i = 0; i < Signature.Length; i++)
            {
                if (header[i] != Signature[i])
                {
                    return false;
                }
            }

            // Bytes 8-11 are the chunk length and 12-15 its type, "IHDR"; width and height follow, big-endian.
            if (header[12] != 'I' || header[13] != 'H' || header[14] != 'D' || header[15] != 'R')
            {
                return false;
            }

            this.Width = ReadBigEndianInt(header, 16);
            this.Height = ReadBigEndianInt(header, 20);
            return true;
        }

        private static int ReadBigEndianInt(byte[] data, int offset)
        {
            return (data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3];
        }
    }

    /// <summary>
    /// The file header of a BMP file: "BM", the file size and the offset of the pixel data.
    /// </summary>
    public struct BMPFILEHEADER
    {
        public static readonly uint StructSize = 14;

        public uint Size { get; set; }

        public uint Offset { get; set; }

        public void Write(Stream output)
        {
            output.Write((byte)'B');
            output.Write((byte)'M');
            output.Write(this.Size);
            output.Write((ushort)0);
            output.Write((ushort)0);
            output.Write(this.Offset);
        }
    }
}
