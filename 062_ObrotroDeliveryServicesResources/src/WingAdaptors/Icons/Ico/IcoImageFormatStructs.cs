/*
 * Binary layouts for icon and bitmap headers: each struct's Write emits its fields in declaration
 * order, and Read fills them in the same order from the stream's current position, advancing it.
 * The caller must position the stream at the header's start. A GRPICONDIRENTRY's offset and length
 * locate one image inside the full icon bytes, and a BITMAPINFOHEADER is read at the start of such
 * an image when it holds bitmap data.
 */
using System;
using System.IO;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons.Ico
{
    /// <summary>
    /// http://msdn.microsoft.com/en-us/library/dd183374(vs.85).aspx
    /// </summary>
    public struct BITMAPINFOHEADER
    {
        /// <summary>
        /// Write emits this constant in place of biSize, so a header read with a larger biSize is
        /// written back claiming 40 bytes.
        /// </summary>
        private const uint SIZE_OF_BITMAPINFOHEADER = 40;
        /// <summary>
        /// The field types sum to 40: nine 4-byte values plus two UInt16s.
        /// </summary>
        public static readonly uint StructSize = 40;

        public uint biSize { get; set; }
        public int biWidth { get; set; }
        public int biHeight { get; set; }
        public UInt16 biPlanes { get; set; }
        public UInt16 biBitCount { get; set; }
        public uint biCompression { get; set; } // BI_RGB = 0
        public uint biSizeImage { get; set; }
        public int biXPelsPerMeter { get; set; }
        public int biYPelsPerMeter { get; set; }
        public uint biClrUsed { get; set; }
        public uint biClrImportant { get; set; }

        public void Write(Stream output)
        {
            // The field order here must stay identical to Read, or a written header cannot be read
            // back.
            output.Write(SIZE_OF_BITMAPINFOHEADER);
            output.Write(this.biWidth);
            output.Write(this.biHeight);
            output.Write(this.biPlanes);
            output.Write(this.biBitCount);
            output.Write(this.biCompression);
            output.Write(this.biSizeImage);
            output.Write(this.biXPelsPerMeter);
            output.Write(this.biYPelsPerMeter);
            output.Write(this.biClrUsed);
            output.Write(this.biClrImportant);
        }

        public bool Read(Stream input)
        {
            // A value the stream cannot supply becomes 0 instead of failing. Only the last field
            // decides whether Read reports success.
            this.biSize = input.ReadUint() ?? 0;
            this.biWidth = input.ReadInt() ?? 0;
            this.biHeight = input.ReadInt() ?? 0;
            this.biPlanes = input.ReadUshort() ?? 0;
            this.biBitCount = input.ReadUshort() ?? 0;
            this.biCompression = input.ReadUint() ?? 0;
            this.biSizeImage = input.ReadUint() ?? 0;
            this.biXPelsPerMeter = input.ReadInt() ?? 0;
            this.biYPelsPerMeter = input.ReadInt() ?? 0;
            this.biClrUsed = input.ReadUint() ?? 0;

            uint? biClrImportant = input.ReadUint();
            if (!biClrImportant.HasValue)
            {
                // On failure the earlier properties keep whatever was read (or 0), so callers
                // should discard the struct.
                return false;
            }

            this.biClrImportant = biClrImportant.Value;
            return true;
        }
    }

    /// <summary>
    /// http://msdn.microsoft.com/en-us/library/windows/desktop/ms648026(v=vs.85).aspx
    /// </summary>
    public struct GRPICONDIR
    {
        /// <summary>
        /// Six bytes, from three UInt16 fields.
        /// </summary>
        public static readonly uint StructSize = 6;

        public UInt16 idReserved; // Reserved (must be 0)
        public UInt16 idType; // Resource Type (1 for icons)
        public UInt16 idCount; // How many images?

        public void Write(Stream output)
        {
            output.Write(this.idReserved);
            output.Write(this.idType);
            output.Write(this.idCount);
        }

        /// <summary>
        /// As with the bitmap header, only a missing idCount makes Read return false. A missing
        /// idReserved or idType reads as 0.
        /// </summary>
        public bool Read(Stream input)
        {
            this.idReserved = input.ReadUshort() ?? 0;
            this.idType = input.ReadUshort() ?? 0;
            var ushortValue = input.ReadUshort();
            if (!ushortValue.HasValue)
            {
                return false;
            }

            this.idCount = ushortValue.Value;
            return true;
        }
    }

    /// <summary>
    /// http://msdn.microsoft.com/en-us/library/windows/desktop/ms648026(v=vs.85).aspx
    /// </summary>
    public struct GRPICONDIRENTRY
    {
        /// <summary>
        /// Four single bytes, two UInt16s and two UInt32s give 16. This is an int, while the other
        /// StructSize fields are uint.
        /// </summary>
        public static readonly int StructSize = 16;

        public byte bWidth { get; set; } // Width, in pixels, of the image
        public byte bHeight { get; set; } // Height, in pixels, of the image
        public byte bColorCount { get; set; }// Number of colors in image (0 if >=8bpp)
        public byte bReserved { get; set; } // Reserved ( must be 0)
        public UInt16 wPlanes { get; set; } // Color Planes
        public UInt16 wBitCount { get; set; } // Bits per pixel
        /// <summary>
        /// The icon-entry parser caps this length at the bytes remaining after dwImageOffset. For
        /// example, an offset of 100 in a 300-byte icon limits a stated 500 to 200.
        /// </summary>
        public UInt32 dwBytesInRes { get; set; } // How many bytes in this resource?
        /// <summary>
        /// This is an index into the whole icon byte array, not into the directory.
        /// </summary>
        public UInt32 dwImageOffset { get; set; } // Where in the file is this image?

        public void Write(Stream output)
        {
            output.Write(this.bWidth);
            output.Write(this.bHeight);
            output.Write(this.bColorCount);
            output.Write(this.bReserved);
            output.Write(this.wPlanes);
            output.Write(this.wBitCount);
            output.Write(this.dwBytesInRes);
            output.Write(this.dwImageOffset);
        }

        /// <summary>
        /// Single-byte fields use ReadByteValue, so the byte count consumed matches the 16-byte
        /// layout only if each reader takes its field's width.
        /// </summary>
        public bool Read(Stream input)
        {
            this.bWidth = input.ReadByteValue() ?? 0;
            this.bHeight = input.ReadByteValue() ?? 0;
            this.bColorCount = input.ReadByteValue() ?? 0;
            this.bReserved = input.ReadByteValue() ?? 0;
            this.wPlanes = input.ReadUshort() ?? 0;
            this.wBitCount = input.ReadUshort() ?? 0;
            this.dwBytesInRes = input.ReadUint() ?? 0;
            uint? dwImageOffset = input.ReadUint();
            if (!dwImageOffset.HasValue)
            {
                return false;
            }

            this.dwImageOffset = dwImageOffset.Value;
            return true;
        }
    }
}
