/*
 * Builds Windows .ico files in memory. CreateIcoBytes keeps only images that can be embedded for
 * the target format. Write then emits the icon directory header, one directory entry per image and
 * all image bodies. Each IWingImage writes its body into a side buffer first, so sizes and offsets
 * are known before the entries are written. Public helpers write a single bitmap body, either
 * unpaletted or 4 bits per pixel with a fixed 16-colour palette built once in the static
 * constructor. StreamExtensions supplies the little-endian writers and readers used throughout,
 * and ParseIcoBytes reads directory entries back out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obrotro.DeliveryServices.ResourcesCommon.Models.Images;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons.Ico
{
	public static class IcoConverter
    {
        /// <summary>
        /// Filled once by the static constructor: 16 colours of 4 bytes each, 64 bytes in all,
        /// later written as the palette of every 4bpp image.
        /// </summary>
        private static readonly byte[] WindowsDefault16ColourPalette;

        static IcoConverter()
        {
            //The 16-colour palette Windows uses to convert 32bpp images is hard-coded into windows and problematic to change.

            uint[] windowsDefault16ColourPalette = {
                0xff000000,
                0xff800000,
                0xff008000,
                0xff808000,
                0xff000080,
                0xff800080,
                0xff008080,
                0xff808080,
                0xffc0c0c0,
                0xffff0000,
                0xff00ff00,
                0xffffff00,
                0xff0000ff,
                0xffff00ff,
                0xff00ffff,
                0xffffffff
            };

            using (var memoryStream = new MemoryStream())
            {
                foreach (var colour in windowsDefault16ColourPalette)
                {
                    // Uses the uint overload from StreamExtensions, which writes 4 bytes in
                    // little-endian order.
                    memoryStream.Write(colour);
                }
                WindowsDefault16ColourPalette = memoryStream.ToArray();
            }
        }

        /// <summary>
        /// Returns null for null or empty input, or when no non-null image is embeddable for the
        /// target format. The filtered sequence is deferred, so IsEmbeddableInIco is evaluated
        /// again each time Write enumerates it.
        /// </summary>
        public static byte[] CreateIcoBytes(IEnumerable<IWingImage> images, OperatingSystemIconFormat targetIconFormat)
        {
            if (images == null || images.Count() == 0)
                return null;
            var eligableImages = images.Where(x => x != null && x.IsEmbeddableInIco(targetIconFormat));
            if (eligableImages.Count() == 0)
                return null;

            using (var outputStream = new MemoryStream())
            {
                Write(eligableImages, targetIconFormat, outputStream);
                return outputStream.ToArray();
            }
        }

        /// <summary>
        /// Reads only the directory header and its entries, not image data. Returns null as soon as
        /// the header or any entry cannot be fully read.
        /// </summary>
        internal static List<GRPICONDIRENTRY> ParseIcoBytes(byte[] icoBytes)
        {
            //Debug functionality, pulls the image header descriptions out of an icoBytes structure.
            using (var reader = new MemoryStream(icoBytes))
            {
                reader.Position = 0;
                GRPICONDIR iconHeader = new GRPICONDIR();
                if (!iconHeader.Read(reader))
                {
                    return null;
                }

                var entryList = new List<GRPICONDIRENTRY>();
                for (int i = 0; i < iconHeader.idCount; i++)
                {
                    GRPICONDIRENTRY header = new GRPICONDIRENTRY();
                    if (!header.Read(reader))
                    {
                        //Failed to read object. Exit early.
                        return null;
                    }
                    entryList.Add(header);
                }

                return entryList;
            }
        }


        /// <summary>
        /// biHeight is doubled because an icon bitmap's height covers both the colour image and the
        /// mask; a height of 32 is recorded as 64. Because image fills icColors and mask fills
        /// icXOR, the bytes follow the header in the order image, then mask.
        /// </summary>
        public static void WriteUnpalletisedBitmap(Stream stream, int width, int height, int bitsPerPixel, byte[] mask, byte[] image)
        {
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));
            if (width < 1)
                throw new ArgumentOutOfRangeException(nameof(width));
            if (height < 1)
                throw new ArgumentOutOfRangeException(nameof(height));
            if (bitsPerPixel < 1)
                throw new ArgumentOutOfRangeException(nameof(bitsPerPixel));
            if (mask == null)
                throw new ArgumentNullException(nameof(mask));
            if (image == null)
                throw new ArgumentNullException(nameof(image));

            var header = new BITMAPINFOHEADER
            {
                biWidth = width,
                biHeight = height * 2,
                biPlanes = 1,
                biBitCount = (ushort)bitsPerPixel,
                biCompression = 0,
                biSizeImage = 0,
                biXPelsPerMeter = 0,
                biYPelsPerMeter = 0,
                biClrUsed = 0,
                biClrImportant = 0
            };

            var body = new ICONIMAGE
            {
                icHeader = header,
                icColors = image,
                icXOR = mask
            };

            body.Write(stream);
        }

        /// <summary>
        /// Records 16 used and important colours to match the fixed palette. The bytes are written
        /// in the order header, 64-byte palette, image (as XOR data), mask (as AND data).
        /// </summary>
        public static void Write4BppPalletisedImage(Stream stream, int width, int height, byte[] mask, byte[] image)
        {
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));
            if (width < 1)
                throw new ArgumentOutOfRangeException(nameof(width));
            if (height < 1)
                throw new ArgumentOutOfRangeException(nameof(height));
            if (mask == null)
                throw new ArgumentNullException(nameof(mask));
            if (image == null)
                throw new ArgumentNullException(nameof(image));

            var header = new BITMAPINFOHEADER
            {
                biWidth = width,
                biHeight = height * 2,
                biPlanes = 1,
                biBitCount = 4,
                biCompression = 0,
                biSizeImage = 0,
                biXPelsPerMeter = 0,
                biYPelsPerMeter = 0,
                biClrUsed = 16,
                biClrImportant = 16
            };

            var body = new ICONIMAGE
            {
                icHeader = header,
                icColors = WindowsDefault16ColourPalette,
                icXOR = image,
                icAND = mask
            };

            body.Write(stream);
        }

        /// <summary>
        /// Flips rows in place by swapping row i with row height-1-i. With height 5, rows 0↔4 and
        /// 1↔3 swap and row 2 stays put. The array must hold at least height × lineLength bytes.
        /// </summary>
        public static void MirrorImage(byte[] image, int height, int lineLength)
        {
            //Swap over each line
            byte[] buffer = new byte[lineLength];

            for (int i = 0, n = height / 2; i < n; i++)
            {
                //Put earlier part into buffer.
                Array.Copy(image, i * lineLength, buffer, 0, lineLength);
                //Replace with second half
                Array.Copy(image, (height - 1 - i) * lineLength, image, i * lineLength, lineLength);
                //Replace second half with buffered data.
                Array.Copy(buffer, 0, image, (height - 1 - i) * lineLength, lineLength);
            }
        }


        /// <summary>
        /// Writes the header and the directory entries straight to output, but the image bodies to
        /// a buffer. The buffer is appended only after every entry is written.
        /// </summary>
        private static void Write(IEnumerable<IWingImage> images, OperatingSystemIconFormat targetIconFormat, Stream output)
        {
            using (var writeToIcoBuffer = new MemoryStream())
            {
                // The count is cast to ushort without a check, so more than 65535 images would
                // wrap in the header.
                var imageCount = images.Count();

                var iconHeader = new GRPICONDIR
                {
                    idReserved = 0, //Not used
                    idType = 1, //Icon image
                    idCount = (ushort)imageCount
                };
                iconHeader.Write(output);

                //The headers that describe the look of the file. We need to write these before writing the files themselves so they're not accessible until we know how many there are and now big they are.
                var headerSize = 6 + 16 * imageCount;
                // Each offset is the directory size plus the bytes already buffered. With two
                // images, headerSize is 6 + 32 = 38, so a first body of 1000 bytes starts at 38
                // and the second at 1038.
                foreach (var wingImage in images)
                {
                    var imageBufferStartLength = writeToIcoBuffer.Length;
                    wingImage.WriteToIcoStream(writeToIcoBuffer, targetIconFormat);

                    var imageBufferEndLength = writeToIcoBuffer.Length;
                    // Despite the name, this is the length of this image's body, stored as
                    // dwBytesInRes.
                    var imageBufferOffset = (uint)(imageBufferEndLength - imageBufferStartLength);

                    //Not error-checking so need to assume that each stream is less than 4gb>
                    var imagePositionStreamOffset = (uint)(headerSize + imageBufferStartLength);


                    // Size is cast to byte, so 256 becomes 0, which the ICO format reads as 256.
                    var iconEntry = new GRPICONDIRENTRY
                    {
                        bWidth = (byte)(wingImage.Size), //Size always set explicitly in bmp to square images
                        bHeight = (byte)(wingImage.Size),  //Size always set explicitly in bmp to square images
                        bColorCount = 0, //Only used for indexed bitmaps. We support 16.x+ so irrelevant.
                        bReserved = 0, //Not used
                        wPlanes = 1, //Windows only supports 1 colour layer
                        wBitCount = (ushort)wingImage.ColorDepth,
                        dwBytesInRes = imageBufferOffset,
                        dwImageOffset = imagePositionStreamOffset
                    };
                    iconEntry.Write(output);
                }

                // Bodies follow the entries in the same order they were buffered, which is what
                // makes the computed offsets line up.
                output.Write(writeToIcoBuffer.ToArray());
            }
        }
    }

    //Whole structure so I have a record of what this looks like for future testing.
    public struct ICONIMAGE
    {
        public BITMAPINFOHEADER icHeader { get; set; }
        public byte[] icColors { get; set; }
        public byte[] icXOR { get; set; }
        public byte[] icAND { get; set; }

        /// <summary>
        /// Writes the header and then the colour, XOR and AND sections in that fixed order,
        /// skipping any that are null. Callers decide which sections appear by which properties
        /// they set.
        /// </summary>
        public void Write(Stream output)
        {
            icHeader.Write(output);
            if (icColors != null)
                output.Write(icColors);
            if (icXOR != null)
                output.Write(icXOR);
            if (icAND != null)
                output.Write(icAND);
        }
    }

    /// <summary>
    /// Multi-byte values are written and read least significant byte first, as the ICO and bitmap
    /// structures require.
    /// </summary>
    static class StreamExtensions
    {
        //Omitting exception handling this time. If the stream is full when we're writing we can just blow up the image embed/serve process. We don't get server-side access very often and teh most likely cause is a stream/disk error. We can do the exception handling in the main app.

        public static void Write(this Stream stream, byte[] array)
        {
            stream.Write(array, 0, array.Length);
        }

        public static void Write(this Stream stream, byte @byte)
        {
            stream.WriteByte(@byte);
        }

        public static void Write(this Stream stream, ushort @uint)
        {
            // Low byte first: 0x1234 is written as 34 then 12.
            stream.WriteByte((byte)((@uint) & 0xFF));
            stream.WriteByte((byte)((@uint >> 8) & 0xFF));
        }

        public static void Write(this Stream stream, short int16)
        {
            stream.WriteByte((byte)((int16) & 0xFF));
            stream.WriteByte((byte)((int16 >> 8) & 0xFF));
        }

        public static void Write(this Stream stream, int int32)
        {
            // 0x11223344 is written as 44, 33, 22, 11.
            stream.WriteByte((byte)((int32) & 0xFF));
            stream.WriteByte((byte)((int32 >> 8) & 0xFF));
            stream.WriteByte((byte)((int32 >> 16) & 0xFF));
            stream.WriteByte((byte)((int32 >> 24) & 0xFF));
        }

        public static void Write(this Stream stream, uint uint32)
        {
            stream.WriteByte((byte)((uint32) & 0xFF));
            stream.WriteByte((byte)((uint32 >> 8) & 0xFF));
            stream.WriteByte((byte)((uint32 >> 16) & 0xFF));
            stream.WriteByte((byte)((uint32 >> 24) & 0xFF));
        }

        /// <summary>
        /// Returns null instead of -1 at the end of the stream.
        /// </summary>
        public static byte? ReadByteValue(this Stream stream)
        {
            int result = stream.ReadByte();
            if (result == -1) return null;
            return (byte)result;
        }

        public static ushort? ReadUshort(this Stream stream)
        {
            // Returns null if the stream ends before both bytes are read. Bytes already consumed
            // are not put back.
            int? result = ReadIntBytes(stream, 2);
            if (result == null) return null;
            return (ushort)result;
        }

        public static short? ReadShort(this Stream stream)
        {
            int? result = ReadIntBytes(stream, 2);
            if (result == null) return null;
            return (short)result;
        }

        public static int? ReadInt(this Stream stream)
        {
            int? result = ReadIntBytes(stream, 4);
            if (result == null) return null;
            return (int)result;
        }

        public static uint? ReadUint(this Stream stream)
        {
            int? result = ReadIntBytes(stream, 4);
            if (result == null) return null;
            // A value with the top bit set comes back as a negative int. In the default unchecked
            // context, the cast restores the bits, so bytes 00 00 00 80 give 2147483648.
            return (uint)result;
        }

        private static int? ReadIntBytes(Stream stream, int byteCount)
        {
            //Read as little endian bits.
            int result = 0;
            for (int i = 0; i < byteCount; i++)
            {
                int byteResult = stream.ReadByte();
                if (byteResult == -1) return null;
                // Each byte is shifted into place by 8 × i bits. For bytes 34 then 12, the result
                // is 0x34 + 0x1200 = 0x1234.
                result += (byteResult << 8 * i);
            }
            return result;
        }
    }
}
