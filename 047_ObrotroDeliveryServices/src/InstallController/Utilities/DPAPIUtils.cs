namespace Obrotro.DeliveryServices.InstallController.Utilities
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Security.Cryptography;
    using Obrotro.DeliveryServices.Framework.Utilities;

    /// <summary>
    ///  This is utility class to encrypt and decrypt the string and files using DPAPI.
    /// </summary>
    public static class DPAPIUtils
    {
        /// <summary>
        /// Each chunk is 96 MB of plaintext; one chunk's encrypted block must still fit the 4-byte
        /// length prefix and an int-sized read.
        /// </summary>
        private const int chunkSize = 96 * 1024 * 1024;

        private static bool enforceDPAPIEncryption = true;
        private static readonly object lockObject = new object();

        /// <summary>
        /// When this is false, every method passes data through unchanged, and the file methods
        /// either return at once or only copy.
        /// </summary>
        internal static bool EnforceDPAPIEncryption
        {
            get
            {
                lock (lockObject)
                {
                    return enforceDPAPIEncryption;
                }
            }

            set
            {
                lock (lockObject)
                {
                    enforceDPAPIEncryption = value;
                }
            }
        }

        /// <summary>
        ///   This method will decrypt the encryptedData and return it as byte[]
        /// </summary>
        /// <param name="encyptedData">
        ///  encrypted data
        /// </param>
        public static byte[] DecryptData(byte[] encyptedData)
        {
            // LocalMachine scope lets any account on this machine decrypt, but no other machine
            // can, so files encrypted here cannot be moved elsewhere.
            return EnforceDPAPIEncryption ? ProtectedData.Unprotect(encyptedData, securebyte, DataProtectionScope.LocalMachine) : encyptedData;
        }

        /// <summary>
        /// This method will encrypt the given data and returns encrypted data.
        /// </summary>
        public static byte[] EncryptData(byte[] unEncryptedData)
        {
            return EnforceDPAPIEncryption ? ProtectedData.Protect(unEncryptedData, securebyte, DataProtectionScope.LocalMachine) : unEncryptedData;
        }

        /// <summary>
        ///  This method will do in place encryption of given file.
        /// </summary>
        /// <param name="filename"> file to be encrypted</param>
        /// <exception cref="ArgumentNullException">Argument is null</exception>
        /// <exception cref="FileNotFoundException">If file is missing</exception>   
        public static void EncryptFile(string filename)
        {
            if (!EnforceDPAPIEncryption)
                return;

            // Files of 96 MB or more go through the chunked format with a preamble; smaller ones
            // become a single DPAPI blob.
            if (GetFileLength(filename) >= chunkedEncryptThresholdSize)
            {
                ChunkedEncryptFile(filename);
            }
            else
            {
                // Read the file into memory
                var content = File.ReadAllBytes(filename);
                // Encrypt the the content
                var contentEncrypted = EncryptData(content);
                // copy encrypted content back to the file
                WriteFileBytes(filename, contentEncrypted);                
            }
        }

        /// <summary>
        ///  This method will do injection encryption to given file.
        /// </summary>
        /// <param name="srcFile"> source file to be encrypted</param>
        /// <param name="dstFile">destination file path</param>
        /// <exception cref="ArgumentNullException">Argument is null</exception>
        /// <exception cref="FileNotFoundException">If file is missing</exception>
        public static void EncryptFile(string srcFile, string dstFile)
        {
            if (!EnforceDPAPIEncryption)
            {
                CopyContent(srcFile, dstFile);
            }
            else if (GetFileLength(srcFile) >= chunkedEncryptThresholdSize)
            {
                ChunkedEncryptFile(srcFile, dstFile);
            }
            else
            {
                // Read the file into memory
                var content = File.ReadAllBytes(srcFile);
                // Encrypt the the content
                var contentEncrypted = EncryptData(content);
                // copy encrypted content back to the file
                WriteFileBytes(dstFile, contentEncrypted);
            }
            // The destination gets the source's access rules after it is written, whichever way it
            // was produced.
            AccountUtils.CopyFilePermissions(new FileInfo(srcFile), new FileInfo(dstFile));
        }

        /// <summary>
        ///  This method will do in place decryption fo given file.
        /// </summary>
        /// <param name="filename">file to be decrypted</param>
        /// <exception cref="ArgumentNullException">Argument is null</exception>
        /// <exception cref="FileNotFoundException">If file is missing</exception>   
        public static void DecryptFile(string filename)
        {
            if (!EnforceDPAPIEncryption)
                return;

            // Only the preamble-and-size test decides the format, so small files are always
            // treated as one blob.
            if (IsChunkEncoded(filename))
            {
                ChunkedDecryptFile(filename);
            }
            else
            {
                // Read the file into memory
                var content = File.ReadAllBytes(filename);
                // Decrypt the content
                var contentDecrypted = DecryptData(content);
                // copy decrypted content back to the file
                WriteFileBytes(filename, contentDecrypted);
            }
        }

        /// <summary>
        ///  This method will do injection decryption to given file.
        /// </summary>
        /// <param name="srcFile"> source file to be encrypted</param>
        /// <param name="dstFile">destination file path</param>
        /// <exception cref="ArgumentNullException">Argument is null</exception>
        /// <exception cref="FileNotFoundException">If file is missing</exception> 
        public static void DecryptFile(string srcFile, string dstFile)
        {
            if (!EnforceDPAPIEncryption)
            {
                CopyContent(srcFile, dstFile);
            }                
            else if (IsChunkEncoded(srcFile))
            {
                ChunkedDecryptFile(srcFile, dstFile);
            }
            else
            {
                // Read the file into memory
                var content = File.ReadAllBytes(srcFile);
                // Decrypt the content
                var contentDecrypted = DecryptData(content);
                // copy decrypted content to the destination file
                WriteFileBytes(dstFile, contentDecrypted);
            }
            AccountUtils.CopyFilePermissions(new FileInfo(srcFile), new FileInfo(dstFile));
        }
        
        public static void ChunkedEncryptFile(string file)
        {
            var timestarted = DateTime.UtcNow;
            // this handles the case where we are encrypting a file that we possibly overwrote
            // the solution is to copy the file, uncheck te readonly bit
            using (var tempfile = new TempFileCopy(file))
            {
                // open it in read only mode
                using (var inFs = new FileStream(tempfile.Path, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    // Truncate opens the original in place; the data is read from the temporary
                    // copy, since the file is both source and target.
                    using (var outFs = new FileStream(file, FileMode.Truncate, FileAccess.Write, FileShare.None))
                    {
                        EncryptStream(inFs, outFs);
                    }
                }
            }

            var timefinished = DateTime.UtcNow;
        }

        public static void ChunkedEncryptFile(string srcFile, string dstFile)
        {
            var timestarted = DateTime.UtcNow;
            // open it in read only mode
            using (var inFs = new FileStream(srcFile, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                using (var outFs = new FileStream(dstFile, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None))
                {
                    // OpenOrCreate with SetLength(0) empties an existing destination, so no tail
                    // of longer old contents is left behind.
                    outFs.SetLength(0);
                    EncryptStream(inFs, outFs);
                }
            }
            var timefinished = DateTime.UtcNow;
        }

        private static void EncryptStream(Stream inFs, Stream outFs)
        {
            // Layout: a 16-byte preamble, then for each chunk a 4-byte little-endian length and
            // that many bytes of DPAPI output.
            outFs.Write(chunkEncryptedFilePreamble, 0, chunkEncryptedFilePreamble.Length);

            var outBuffer = new byte[chunkSize];
            for (;;)
            {
                var read = inFs.Read(outBuffer, 0, outBuffer.Length);
                if (read <= 0)
                {
                    break;
                }
                // A short final read is copied to an exact-length array so the unused buffer tail
                // is not encrypted; for example 10 MB left gives one 10 MB chunk.
                var ary = read < outBuffer.Length ? ExtractArray(outBuffer, read) : outBuffer;
                var unchunkBuffer = ProtectedData.Protect(ary, securebyte, DataProtectionScope.LocalMachine);
                WriteLengthEncodedBytes(outFs, unchunkBuffer);
            }
        }

        public static void ChunkedDecryptFile(string file)
        {
            var timestarted = DateTime.UtcNow;
            // this handles the case where we are encrypting a file that we possibly overwrote
            // the solution is to copy the file, uncheck te readonly bit
            using (var tempfile = new TempFileCopy(file))
            {
                // open it in read only mode
                using (var inFs = new FileStream(tempfile.Path, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    using (var outFs = new FileStream(file, FileMode.Truncate, FileAccess.Write, FileShare.None))
                    {
                        DecryptStream(inFs, outFs);
                    }
                }
            }
            var timefinished = DateTime.UtcNow;
        }

        public static void ChunkedDecryptFile(string srcFile, string dstFile)
        {
            var timestarted = DateTime.UtcNow;
            // open it in read only mode
            using (var inFs = new FileStream(srcFile, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                using (var outFs = new FileStream(dstFile, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None))
                {
                    outFs.SetLength(0);
                    DecryptStream(inFs, outFs);
                }
            }
            var timefinished = DateTime.UtcNow;
        }

        private static void DecryptStream(FileStream inFs, FileStream outFs)
        {
            // read the preamble because we don't need it right now
            inFs.Read(new byte[chunkEncryptedFilePreamble.Length], 0, chunkEncryptedFilePreamble.Length);

            for (;;)
            {
                var inBuffer = ReadLengthEncodedBytes(inFs);
                if (inBuffer == null)
                {
                    break;
                }
                var outBuffer = ProtectedData.Unprotect(inBuffer, securebyte, DataProtectionScope.LocalMachine);
                outFs.Write(outBuffer, 0, outBuffer.Length);
            }
        }

        private static void CopyContent(string srcFile, string dstFile)
        {
            var dstExists = File.Exists(dstFile);
            if (dstExists)
            {
                FileUtilities.SetWriteable(dstFile);
            }
            using (var inFs = new FileStream(srcFile, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                // CreateNew is used only when the file was absent at the check, so a file created
                // in the meantime makes the copy fail.
                using (var outFs = new FileStream(dstFile, dstExists ? FileMode.Truncate : FileMode.CreateNew, FileAccess.Write, FileShare.None))
                {
                    var buffer = new byte[chunkSize];
                    for (;;)
                    {
                        var inlen = inFs.Read(buffer, 0, buffer.Length);
                        if(inlen <= 0) break;
                        outFs.Write(buffer, 0, inlen);
                    }
                }
            }
        }

        public static bool IsChunkEncoded(string filename)
        {
            // if the filesize is small, don't check for preamble because this indicates it is a symmetrically encrypted file
            // otherwise assume large files are chunk encoded
            var isEncoded = GetFileLength(filename) >= symmetricDecryptThresholdSize && FileHasChunkEncryptedPreamble(filename);

            return isEncoded;
        }

        /// <summary>
        /// Determines whether the specified file has the chunked encryption pattern.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <returns>
        /// <c>true</c> if the specified file has chunked encryption pattern; otherwise, <c>false</c>.
        ///</returns>
        public static bool FileHasChunkEncryptedPreamble(string file)
        {
            using (var inFs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                var inBuffer = new byte[chunkEncryptedFilePreamble.Length];
                var inlen = inFs.Read(inBuffer, 0, inBuffer.Length);
                // A file shorter than the preamble is never treated as chunk-encoded.
                if (inlen != inBuffer.Length)
                {
                    return false;
                }
                for (var i = 0; i < inlen; i++)
                {
                    if (inBuffer[i] != chunkEncryptedFilePreamble[i])
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// This method will write encrypted content into a file
        /// </summary>
        /// <param name="filename">file name</param>
        /// <param name="fileContent">encrypted file content</param>
        /// <exception cref="ArgumentNullException">Some of the arguments are null1</exception>
        private static void WriteFileBytes(string filename, byte[] fileContent)
        {
            try
            {
                if (File.Exists(filename))
                {
                    // If file is system marked read only then File.WriteAllBytes will raise UnAuthorisedException 
                    // so restore everyone the normal permissions on the files
                    FileUtilities.SetWriteable(filename);
                }
                File.WriteAllBytes(filename, fileContent);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Copies the first bytes of the array into a new array.
        /// </summary>
        /// <param name="original">The original array.</param>
        /// <param name="count">The number of bytes to copy.</param>
        /// <returns></returns>
        private static byte[] ExtractArray(byte[] original, int count)
        {
            if (count < 0 || count > original.Length)
            {
                throw new ArgumentOutOfRangeException("count", count, "Invalid count specified");
            }
            var result = new byte[count];
            Array.Copy(original, result, count);
            return result;
        }

        private static long GetFileLength(string filename)
        {
            var fileInfo = new FileInfo(filename);
            // A missing file counts as length 0, which chooses the single-blob path, where the
            // read then throws FileNotFoundException.
            return fileInfo.Exists ? fileInfo.Length : 0;
        }

        public static byte[] GetFirstNBytes(byte[] value, int n)
        {
            if(n >= value.Length) return value;
            var ret = new byte[n];
            Array.Copy(value, 0, ret, 0, n);
            return ret;
        }

        private static void WriteLengthEncodedBytes(Stream stream, byte[] bytes)
        {
            WriteInt(stream, (uint)bytes.Length);
            stream.Write(bytes, 0, bytes.Length);
        }

        private static byte[] ReadLengthEncodedBytes(Stream stream)
        {
            uint length;
            // A clean end of file, with fewer than four bytes left, ends the chunk loop.
            if(!TryReadInt(stream, out length)) return null;
            var ret = new byte[length];
            stream.Read(ret, 0, (int)length);
            return ret;
        }

        private static void WriteInt(Stream stream, uint value)
        {
            // Little-endian: 0x01020304 is written as 04 03 02 01, matching TryReadInt.
            var intbytes = new[]
            {
                (byte) (value & 0xff),
                (byte) ((value & 0xff00) >> 8),
                (byte) ((value & 0xff0000) >> 16),
                (byte) ((value & 0xff000000) >> 24)
            };
            stream.Write(intbytes, 0, 4);
        }

        private static bool TryReadInt(Stream stream, out uint value)
        {
            value = 0;
            var intBytes = new byte[4];
            var length = stream.Read(intBytes, 0, 4);
            if (length != 4) return false;
            value = intBytes[3];
            value = value << 8;
            value = value | intBytes[2];
            value = value << 8;
            value = value | intBytes[1];
            value = value << 8;
            value = value | intBytes[0];
            return true;
        }

        public static readonly long chunkedEncryptThresholdSize = 96 * 1024 * 1024; // 96 megabytes, threhold above which we will chunk encrypt a file
        public static readonly long symmetricDecryptThresholdSize = (long) (0.9 * chunkedEncryptThresholdSize); // 90% of the chunk threshold, below which we will disable chunk encryption to decrypt symetrically encoded files
        private static readonly byte[] chunkEncryptedFilePreamble = new byte[] { 0x01, 0x49, 0x15, 0x2b, 0x5d, 0x62, 0x38, 0x7b, 0x0c, 0x0c, 0x5e, 0x17, 0x70, 0x00, 0xF5, 0x15 };
        /// <summary>
        /// The same entropy bytes must be passed to Protect and Unprotect; changing them makes
        /// existing encrypted files unreadable.
        /// </summary>
        private static readonly byte[] securebyte = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0, 0 };
        
        #region File temporary copy handler
        private sealed class TempFileCopy : IDisposable
        {
            public TempFileCopy(string file)
            {
                var fileinfo = new FileInfo(file);
                // The copy sits beside the original as ##name##, on the same volume and under the
                // same folder permissions.
                path = System.IO.Path.Combine(fileinfo.DirectoryName, "##" + fileinfo.Name + "##");
                File.Copy(file, path, true);
                // The original is made writable after the copy, so that a read-only file can then
                // be truncated and rewritten.
                FileUtilities.SetWriteable(file);
            }

            public string Path
            {
                get { return path; }
            }

            public void Dispose()
            {
                if (String.IsNullOrEmpty(path) || !File.Exists(path))
                {
                    return;
                }

                try
                {
                    File.Delete(path);
                }
                catch (Exception)
                {
                    throw;
                }
            }

            private readonly string path;
        }
        #endregion File temporary copy handler
    }
}
