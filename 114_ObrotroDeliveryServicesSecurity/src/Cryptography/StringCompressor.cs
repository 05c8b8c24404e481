using System;
using System.Text;
using System.IO;
using System.IO.Compression;

namespace Obrotro.DeliveryServices.Security.Cryptography
{
    using Obrotro.DeliveryServices.Security.Properties;


    /// <summary>
    /// Simple static class for compressing and decompressing strings. Please note that
    /// the initial impetus for this class is due to the need to compress signed security
    /// tokens that contain credentials that will be base64 encoded for transmission in
    /// request headers with maximum sizes.
    /// </summary>
    public static class StringCompressor
    {
        /// <summary>
        /// Encoder.
        /// </summary>
        static readonly Encoding Encoder = new UTF8Encoding(false);


        /// <summary>
        /// Compresses the specified string.
        /// </summary>
        /// <param name="toCompress">The string to compress.</param>
        /// <returns>The compressed string.</returns>
        /// <exception cref="ArgumentNullException">toCompress is null.</exception>
        public static byte[] Compress(string toCompress)
        {
            // Null throws, but the empty string returns an empty array. Decompress rejects an
            // empty array, so the result of Compress("") cannot be passed back.
            if (toCompress == null)
            {
                throw new ArgumentNullException("toCompress");
            }

            byte[] result = new byte[0];
            if (string.IsNullOrEmpty(toCompress))
            {
                return result;
            }

            byte[] toCompressBytes = Encoder.GetBytes(toCompress);

            using (MemoryStream compressor = new MemoryStream())
            {
                // leaveOpen is true so that closing the gzip stream writes its footer without
                // disposing the MemoryStream. ToArray must run after that close, or the output
                // would lack the footer.
                using (GZipStream gzip = new GZipStream(compressor, CompressionMode.Compress, true))
                {
                    gzip.Write(toCompressBytes, 0, toCompressBytes.Length);
                    gzip.Close();
                }

                result = compressor.ToArray();
            }

            return result;
        }

        /// <summary>
        /// Decompresses a byte array that contains a compressed string.
        /// </summary>
        /// <param name="compressed">The compressed string.</param>
        /// <returns>The decompressed string.</returns>
        /// <exception cref="ArgumentNullException">compressed is null.</exception>
        /// <exception cref="ArgumentException">compressed is empty.</exception>
        public static string Decompress(byte[] compressed)
        {
            if (compressed == null)
            {
                throw new ArgumentNullException("compressed");
            }

            if (compressed.Length == 0)
            {
                throw new ArgumentException(Resources.InvalidEmptyCompressedArray);
            }

            string result = null;
            using (MemoryStream decompressedOutput = new MemoryStream())
            {
                using (MemoryStream compressedInput = new MemoryStream(compressed))
                {
                    // Data that is not valid gzip throws InvalidDataException from Read.
                    using (GZipStream gzip = new GZipStream(compressedInput, CompressionMode.Decompress))
                    {
                        // Copies in 4096-byte chunks until Read returns 0.
                        byte[] buffer = new byte[4096];
                        int bytesRead;

                        while ((bytesRead = gzip.Read(buffer, 0, buffer.Length)) != 0)
                        {
                            decompressedOutput.Write(buffer, 0, bytesRead);
                        }
                    }
                }

                // The stream is rewound, or the reader would start at the end and return an empty
                // string.
                decompressedOutput.Position = 0;

                // The reader defaults to UTF-8 and detects a BOM, which matches Compress's
                // BOM-free UTF-8 output.
                using (StreamReader reader = new StreamReader(decompressedOutput))
                {
                    result = reader.ReadToEnd();
                }
            }

            return result;
        }
    }
}
