/*
 * Deflate-compresses a stream or a string into a byte array, and inflates a byte array back into
 * UTF-8 text. The string overload writes the text into a memory stream, rewinds it and hands it to
 * the stream overload. That overload pumps the input through a DeflateStream using the CopyTo loop
 * defined here. Decompress reverses the steps and decodes the result as UTF-8.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    public static class CompressionUtilities
    {
        public static void CopyTo(this Stream input, Stream output)
        {
            byte[] buffer = new byte[1024];
            int bytesRead;
            // Copies in 1024-byte chunks from the input's current position until Read returns 0 at
            // the end of the stream.
            while ( ( bytesRead = input.Read(buffer, 0, buffer.Length)) > 0 )
            {
                output.Write(buffer, 0, bytesRead);
            }
            
        }
        
        public static Byte[] Compress(Stream input)
        {
            using (var outStream = new MemoryStream())
            {
                using (System.IO.Compression.DeflateStream deflateStream = new System.IO.Compression.DeflateStream(outStream, CompressionMode.Compress))
                {
                    input.CopyTo(deflateStream);
                    // Closing the DeflateStream writes its last compressed block into outStream;
                    // reading the array before this would give truncated data.
                    deflateStream.Close();
                    return outStream.ToArray();
                }
            }
        }
        /// <summary>
        ///  Compresses the given string using DeflateStream.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static Byte[] Compress(this String input)
        {
            using (var inStream = new MemoryStream())
            {
                using (var encodedStreamWriter = new StreamWriter(inStream))
                {
                    encodedStreamWriter.Write(input);
                    encodedStreamWriter.Flush();
                    // The writer leaves the position at the end, so it is reset to 0 or nothing
                    // would be compressed.
                    inStream.Position = 0;
                    return Compress(inStream);
                }
            }
        }


        public static string Decompress(this Byte[] input)
        {
            using (var outStream = new MemoryStream())
            {
                using (var mStream = new MemoryStream(input))
                {
                    using (System.IO.Compression.DeflateStream deflateStream = new System.IO.Compression.DeflateStream(mStream, CompressionMode.Decompress))
                    {
                        deflateStream.CopyTo(outStream);
                    }
                }
                // Decodes as UTF-8, matching the StreamWriter's default encoding used by
                // Compress(String).
                return Encoding.UTF8.GetString(outStream.ToArray());
            }
        }
    }
}
