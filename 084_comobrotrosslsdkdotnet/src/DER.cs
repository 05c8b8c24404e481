using System;

namespace com.obrotro.sslsdk.dotnet
{
    /// <summary>
    /// One DER element (tag, length, contents) read from the start of a byte array.
    /// </summary>
    internal sealed class DERInfo
    {
        public enum Classes
        {
            Universal = 0,
            Application = 1,
            ContextSpecific = 2,
            Private = 3
        }

        public enum Tags
        {
            Boolean = 1,
            Integer = 2,
            Bitstring = 3,
            Octetstring = 4,
            Null = 5,
            Oid = 6,
            Sequence = 16,
            Set = 17
        }

        public DERInfo(byte[] data) : this(data, 0)
        {
        }

        internal DERInfo(byte[] data, int offset)
        {
            int pos = offset;
            RawTag = data[pos++];
            int length = data[pos++];
            if ((length & 0x80) != 0)
            {
                int count = length & 0x7F;
                if (count == 0 || count > 4)
                {
                    throw new FormatException("Unsupported DER length");
                }
                length = 0;
                while (count-- > 0)
                {
                    length = (length << 8) | data[pos++];
                }
            }
            if (length < 0 || pos + length > data.Length)
            {
                throw new FormatException("DER element runs past its data");
            }
            Contents = new byte[length];
            Array.Copy(data, pos, Contents, 0, length);
            RawData = new byte[pos + length - offset];
            Array.Copy(data, offset, RawData, 0, RawData.Length);
        }

        /// <summary>The identifier octet.</summary>
        public int RawTag { get; }

        public Classes Class
        {
            get { return (Classes)(RawTag >> 6); }
        }

        public Tags Tag
        {
            get { return (Tags)(RawTag & 0x1F); }
        }

        /// <summary>The contents octets.</summary>
        public byte[] Contents { get; }

        /// <summary>The whole element: identifier, length and contents.</summary>
        public byte[] RawData { get; }
    }

    /// <summary>
    /// Walks the DER elements that follow each other in a byte array.
    /// </summary>
    internal sealed class DERIterator
    {
        private readonly byte[] data;
        private int position;

        public DERIterator(byte[] data)
        {
            this.data = data;
        }

        /// <summary>The next element, or null past the last one.</summary>
        public DERInfo iterate()
        {
            if (position + 2 > data.Length)
            {
                return null;
            }
            DERInfo info = new DERInfo(data, position);
            position += info.RawData.Length;
            return info;
        }
    }
}
