using System.ComponentModel;
using com.obrotro.wing.util;

namespace com.obrotro.wing
{
    public sealed class Icon4Bpp : Icon
    {
        [Localizable(false)]
        private static readonly string RAW_FORMAT = "raw";

        private byte[] gif;
        private byte[] smallGif;
        private int hashCode;
        private bool computedHashCode;

        /// <summary>
        /// returns true if the (format, size, bpp) triple represents
        /// icon data that can be converted to an Icon4Bpp object
        /// </summary>
        public static bool isSupportedIconData(string format, int size, int bpp)
        {
            // Only raw 4-bpp data at 32 pixels is accepted.
            return (RAW_FORMAT == format) && (32 == size) && (4 == bpp) ;
        }

        /// <summary>
        /// ctor based on raw icon data; data is assumed
        /// to be in PNIcon format (without transparency)
        /// </summary>
        public Icon4Bpp(byte[] pnData, int size)
        {
            // RawBytes is not parsed here; malformed data surfaces only when Image or SmallImage
            // is first read.
            RawBytes = pnData;
            Size = size;
        }
        public int Size { get; private set; }
        public int ColorDepth
        {
            get
            {
                return 4;
            }
        }

        public byte[] Image
        {
            get
            {
                if (gif == null)
                {
                    // Each getter decodes the raw bytes again on its first call and then caches
                    // its GIF.
                    PNIcon pn = new PNIcon(RawBytes);
                    gif = pn.toGif().getBytes();
                }
                return gif;
            }
        }

        public string ImageMimeType
        {
            get
            {
                return "image/gif";
            }
        }

        public byte[] SmallImage
        {
            get
            {
                if (smallGif == null)
                {
                    PNIcon pn = new PNIcon(RawBytes);
                    smallGif = pn.smallIcon().toGif().getBytes();
                }
                return smallGif;
            }
        }

        public byte[] RawBytes
        {
            get;
            private set;
        }

        /// <summary>
        /// returns true if obj is an Icon4Bpp object that equals this one
        /// </summary>
        public override bool Equals(object o)
        {
            Icon4Bpp other = o as Icon4Bpp;
            if (other == null) {
                return false;
            }
            // Equal raw bytes mean equal icons, matching GetHashCode, which is also computed from
            // RawBytes.
            return CtxArrays.AreEqual(RawBytes, other.RawBytes);
        }

        /// <summary>
        /// returns an appropriate hash code; used for equals comparison
        /// performance optimizations
        /// </summary>
        public override int GetHashCode()
        {
            if (!computedHashCode)
            {
                int result = 0;
                foreach (byte b in RawBytes)
                {
                    result ^= b;
                    // The same rotate-left hash as Icon32Bpp, so equal raw bytes give equal hashes
                    // in either class.
                    result = (result << 1) | ((result >> 31) & 1);       // circular shift
                }
                hashCode = result;
                computedHashCode = true;
            }

            return hashCode;
        }
    }
}
