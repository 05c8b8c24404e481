using System;
using System.Security.Cryptography;

namespace Obrotro.Diagnostics.Tracing
{
    /////////////////////////////////////////////////////////////////////////////
    //
    //      Rfc4122 contains functions that implement the RFC 4122 guid generation
    //      algorithms
    //
    public static class Rfc4122
    {
        /////////////////////////////////////////////////////////////////////////
        //
        //      Generate a GUID from a given name.  This is algorithm 5 (SHA-1) from RFC 4122
        //
        public static Guid GenerateGuidFromName(string name)
        {
            // The same name always yields the same guid, because the name and namespace bytes are
            // hashed deterministically.
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            // Namespace guid as four 32 bit words in network byte order (big endian)

            Byte[] byteblob = new Byte[name.Length * 2 + 16];
            // The fixed namespace guid; changing any of these words changes every generated guid.
            UInt32 n0 = 0x482C2DB2;
            UInt32 n1 = 0xC39047C8;
            UInt32 n2 = 0x87F81A15;
            UInt32 n3 = 0xBFC130FB;

            // Stores each word most significant byte first; for example, n0 puts 0x48 at index 0
            // and 0xB2 at index 3.
            for (int i = 3; 0 <= i; i--)
            {
                byteblob[i] = (Byte)n0; n0 >>= 8;
                byteblob[i + 4] = (Byte)n1; n1 >>= 8;
                byteblob[i + 8] = (Byte)n2; n2 >>= 8;
                byteblob[i + 12] = (Byte)n3; n3 >>= 8;
            }

            // RFC 4122 defines the name as a Unicode string; use UTF-16 big endian encoding.

            unchecked
            {
                for (int i = 0; i < name.Length; i++)
                {
                    // The low byte goes second and the high byte first, so 'A' (0x0041) becomes 00
                    // 41.
                    byteblob[2 * i + 16 + 1] = (Byte)name[i];
                    byteblob[2 * i + 16] = (Byte)(name[i] >> 8);
                }
            }

            // Create the digest
            using (SHA1 hasher = SHA1.Create())
            {
                Byte[] hash = hasher.ComputeHash(byteblob);

                unchecked
                {
                    // The first 8 hash bytes are read little-endian, so Guid's constructor lays
                    // the bytes back out in hash order.
                    int a = (((hash[3] << 8) + hash[2] << 8) + hash[1] << 8) + hash[0];
                    Int16 b = (Int16)((hash[5] << 8) + hash[4]);
                    Int16 c = (Int16)((hash[7] << 8) + hash[6]);

                    // Modify the digest slightly to indicate that it is a Type 5 (name-based, SHA-1) UUID

                    c = (Int16)((c & 0x0FFF) | 0x5000);

                    // Convert to host-endian bit order
                    Guid guid = new Guid(a, b, c, hash[8], hash[9], hash[10], hash[11], hash[12], hash[13], hash[14], hash[15]);

                    return guid;
                }
            }
        }
    }
}
