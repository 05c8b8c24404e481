using com.obrotro.wing.util;

namespace com.obrotro.wing
{
    public sealed class Icon32Bpp : Icon
    {
        private static readonly string RAW_FORMAT = "raw";

        private byte[] png;
        private byte[] smallPng;
        private int hashCode;
        private bool computedHashCode;
        private readonly PngImage pngImage;

        /// <summary>
        /// returns true if the (format, size, bpp) triple represents
        /// icon data that can be converted to an Icon32Bpp object
        /// </summary>
        public static bool isSupportedIconData(string format, int size, int bpp)
        {
            // Only raw 32-bpp data at 16, 32 or 48 pixels square is accepted.
            return (RAW_FORMAT == format)
                   && (32 == bpp)
                   && ((16 == size) || (32 == size) || (48 == size));
        }

        /// <summary>
        ///  ctor based on raw icon data; data is assumed to have transparency
        /// </summary>
        public Icon32Bpp(byte[] pnData, int size)
        {
            // The array is kept by reference; changing it after construction also changes equality
            // and any image not yet generated.
            RawBytes = pnData;
            Size = size;
            this.pngImage = new PngImage(pnData, size, size);
        }

        public int Size { get; private set; }

        public int ColorDepth
        {
            get
            {
                return 32;
            }
        }

        public byte[] Image
        {
            get
            {
                // The PNG is built on first use and cached; later calls return the same array.
                return png ?? (png = pngImage.getBytes());
            }
        }

        public string ImageMimeType
        {
            get
            {
                return "image/png";
            }
        }

        public byte[] SmallImage
        {
            get
            {
                // The 16x16 PNG is made on demand and cached separately from the full image.
                return smallPng ?? (smallPng = pngImage.getBytes(16, 16));
            }
        }

        public byte[] RawBytes
        {
            get;
            private set;
        }

        /// <summary>
        /// returns true if obj is an Icon32Bpp object that equals this one
        /// </summary>
        public override bool Equals(object o)
        {
            Icon32Bpp other = o as Icon32Bpp;
            if (other == null)
                return false;

            // Equality is by raw bytes only; Size is not compared.
            return CtxArrays.AreEqual(RawBytes, other.RawBytes);
        }

        /// <summary>
        /// returns an appropriate hash code; used for equals comparison
        /// performance optimizations
        /// </summary>
        public override int GetHashCode()
        {
            // The hash is cached on the first call and assumes RawBytes never changes afterwards.
            if (!computedHashCode)
            {
                int result = 0;
                foreach (byte b in this.RawBytes)
                {
                    result ^= b;
                    // A 1-bit rotate left, so byte order affects the hash as well as byte values.
                    result = (result << 1) | ((result >> 31) & 1);       // circular shift
                }
                this.hashCode = result;
                this.computedHashCode = true;
            }

            return hashCode;
        }
    }
}
