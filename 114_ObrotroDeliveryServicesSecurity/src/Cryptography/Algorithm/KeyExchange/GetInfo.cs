/*
 * Derives key bytes through the Windows CNG key-derivation functions of bcrypt. GetBytes gets a
 * KeyDerivationDescription, opens the provider named by its KeyDerivationFunction, imports Secret
 * as a symmetric key, and then asks for cb derived bytes using the description's unmanaged
 * parameter block. Each native failure is traced and thrown as a CryptographicException, with the
 * status shown in hex. KeyDerivationDescription subclasses list typed byte entries, which
 * GenerateBuffer packs into one CoTaskMem block that Dispose frees. The static helpers encode
 * integers big-endian and strings as null-terminated UTF-16 for those entries.
 */
namespace Obrotro.DeliveryServices.Security.Cryptography.Algorithm.KeyExchange
{
    using System;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;

    public partial class BCryptKeyDerivation : DeriveBytes, IDisposable
    {
        /// <summary>
        /// UTF-8 without a byte order mark.
        /// </summary>
        public static System.Text.Encoding Encoding = new UTF8Encoding(false);
        
        /// <summary>
        /// Version 6.2, the lowest OS version that IsSupported accepts.
        /// </summary>
        protected static readonly Version WindowsServer2012 = new Version(6, 2, 0, 0);
        /// <summary>
        /// Two zero bytes, one UTF-16 null character, which GetBytesFromString appends to end a
        /// string.
        /// </summary>
        protected static readonly byte[] CStringEnd = new byte[2];
        
        /// <summary>
        /// Key material imported by GetBytes; it must be set before GetBytes runs, because its
        /// Length is read there.
        /// </summary>
        public byte[] Secret { get; protected set; }

        /// <summary>
        /// Both handles are declared outside the try, so the finally block can close whichever were
        /// opened even when a later native step throws.
        /// </summary>
        public override byte[] GetBytes(int cb)
        {
            KeyExchangeAPI.SafeBCryptAlgorithmHandle algorithmHandle = null;
            KeyExchangeAPI.SafeBCryptKeyHandle keyHandle = null;
            try
            {
                // The using block frees the description's unmanaged buffer, but only after
                // BCryptKeyDerivation has finished reading it.
                using (KeyDerivationDescription keyDerivationDescription = this.GetKeyDerivationDescription())
                {
                    uint status = KeyExchangeAPI.BCryptOpenAlgorithmProvider(out algorithmHandle, keyDerivationDescription.KeyDerivationFunction, "Microsoft Primitive Provider", KeyExchangeAPI.AlgorithmProviderOptions.None);
                    if (!KeyExchangeAPI.NT_SUCCESS(status))
                    {
                        string statusCode = GetStatusCode(status);
                        Obrotro.DeliveryServices.Security.Diagnostics.Trace.Tracer.WriteError("[BCryptOpenAlgorithmProvider] failed for algorithm: {0} with error: {1}", keyDerivationDescription.KeyDerivationFunction, statusCode);
                        throw new CryptographicException(string.Format(Obrotro.DeliveryServices.Security.Properties.Resources.BCryptOpenAlgorithmProvider_FailedFormat, keyDerivationDescription.KeyDerivationFunction, statusCode));
                    }
                    // Passing null and 0 for the key object lets CNG allocate that memory itself.
                    uint statusHandle = KeyExchangeAPI.BCryptGenerateSymmetricKey(algorithmHandle, out keyHandle, null, 0, this.Secret, this.Secret.Length, 0);
                    if (!KeyExchangeAPI.NT_SUCCESS(statusHandle))
                    {
                        string statusHandleCode = GetStatusCode(statusHandle);
                        Obrotro.DeliveryServices.Security.Diagnostics.Trace.Tracer.WriteError("[BCryptGenerateSymmetricKey] failed for algorithm: {0} with error: {1}", keyDerivationDescription.KeyDerivationFunction, statusHandleCode);
                        throw new CryptographicException(string.Format(Obrotro.DeliveryServices.Security.Properties.Resources.BCryptGenerateSymmetricKey_FailedFormat, keyDerivationDescription.KeyDerivationFunction, statusHandleCode));
                    }
                    byte[] numArray = new byte[cb];
                    uint bytesCopied;
                    // The output array is sized to cb, and that same count is the requested
                    // length.
                    uint statusBytes = KeyExchangeAPI.BCryptKeyDerivation(keyHandle, keyDerivationDescription.Buffer, numArray, (uint)cb, out bytesCopied, KeyExchangeAPI.KeyDerivationFlags.None);
                    if (!KeyExchangeAPI.NT_SUCCESS(statusBytes))
                    {
                        string statusBytesCode = GetStatusCode(statusBytes);
                        Obrotro.DeliveryServices.Security.Diagnostics.Trace.Tracer.WriteError("[BCryptKeyDerivation] failed for algorithm: {0} with error: {1}", keyDerivationDescription.KeyDerivationFunction, statusBytesCode);
                        throw new CryptographicException(string.Format(Obrotro.DeliveryServices.Security.Properties.Resources.BCryptKeyDerivation_FailedFormat, keyDerivationDescription.KeyDerivationFunction, statusBytesCode));
                    }
                    return numArray;
                }
            }
            finally
            {
                // Handles are still null if a call failed before assigning them, so each one is
                // checked before Close.
                if (algorithmHandle != null)
                {
                    algorithmHandle.Close();
                }
                if (keyHandle != null)
                {
                    keyHandle.Close();
                }
            }
        }

        /// <summary>
        /// Nothing is cleared here; GetBytes keeps no state between calls.
        /// </summary>
        public override void Reset()
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Empty hook that subclasses can override to release their own resources.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// The result is always big-endian: on a little-endian machine 1 gives {01,00,00,00}, which
        /// is reversed to {00,00,00,01}.
        /// </summary>
        protected static byte[] GetBytesFromUnsignedInt(uint i)
        {
            byte[] bytes = BitConverter.GetBytes(i);
            if (!BitConverter.IsLittleEndian)
            {
                return bytes;
            }
            return bytes.Reverse().ToArray();
        }

        public static bool IsSupported()
        {
            // The native provider (bcrypt.dll) is Windows' own; elsewhere the managed classes are taken.
            return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version >= BCryptKeyDerivation.WindowsServer2012;
        }

        /// <summary>
        /// "ab" gives four UTF-16 bytes plus the two-byte terminator, six bytes in all. An empty
        /// string gives an empty array with no terminator.
        /// </summary>
        public static byte[] GetBytesFromString(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            if (!string.IsNullOrEmpty(value))
            {
                return System.Text.Encoding.Unicode.GetBytes(value).Concat(BCryptKeyDerivation.CStringEnd).ToArray();
            }
            
            return new byte[0];
        }

        /// <summary>
        /// The status becomes eight uppercase hex digits, e.g. 255 gives "0x000000FF".
        /// </summary>
        public static string GetStatusCode(uint statusCode)
        {
            return string.Format("0x{0:X8}", statusCode);
        }
    }
    /// <summary>
    /// Owns the unmanaged parameter block passed to BCryptKeyDerivation; a subclass must call
    /// GenerateBuffer before Buffer is used.
    /// </summary>
    public abstract class KeyDerivationDescription : IDisposable
    {
        private bool disposed;
        public readonly string KeyDerivationFunction;
        public IntPtr Buffer { get; protected set; }
        /// <summary>
        /// Entries appear in the native list in the order returned.
        /// </summary>
        protected abstract KeyDerivationDescription.BufferDesc[] GetBufferDescriptions();

        protected KeyDerivationDescription(string keyDerivationFunction)
        {
            this.KeyDerivationFunction = keyDerivationFunction;
        }

        public void Close()
        {
            this.Dispose();
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The buffer is freed only on an explicit Dispose and then set to Zero, so a second call
        /// cannot free it again.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }
            lock (this)
            {
                if (disposing && this.Buffer != IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeCoTaskMem(this.Buffer);
                    this.Buffer = IntPtr.Zero;
                }
                this.disposed = true;
            }
        }

        /// <summary>
        /// Lays out one block: a BCryptBufferDesc header, then one BCryptBuffer per entry, then all
        /// entry data back to back.
        /// </summary>
        protected void GenerateBuffer()
        {
            KeyDerivationDescription.BufferDesc[] bufferDescriptions = this.GetBufferDescriptions();
            // For example, two entries of 6 and 4 bytes need header size + 2 × buffer size + 10
            // bytes; null Data counts as 0.
            int cb = KeyExchangeAPI.BCryptBufferDesc.Size + bufferDescriptions.Length * KeyExchangeAPI.BCryptBuffer.Size + bufferDescriptions.Sum(buffer =>
            {
                if (buffer.Data == null)
                {
                    return 0;
                }
                return buffer.Data.Length;
            });
            this.Buffer = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(cb);
            // ptr walks the BCryptBuffer array, and ptr2 walks the data area that follows it.
            IntPtr ptr = new IntPtr(this.Buffer.ToInt64() + KeyExchangeAPI.BCryptBufferDesc.Size);
            IntPtr ptr2 = new IntPtr(ptr.ToInt64() + bufferDescriptions.Length * KeyExchangeAPI.BCryptBuffer.Size);
            System.Runtime.InteropServices.Marshal.StructureToPtr(new KeyExchangeAPI.BCryptBufferDesc
            {
                cBuffers = (uint)bufferDescriptions.Length,
                ulVersion = 0U,
                pBuffers = ptr
            }, this.Buffer, false);
            foreach (KeyDerivationDescription.BufferDesc bufferDesc in bufferDescriptions)
            {
                // An entry with null Data still gets pvBuffer at the current data position, but
                // with length 0.
                System.Runtime.InteropServices.Marshal.StructureToPtr(new KeyExchangeAPI.BCryptBuffer
                {
                    BufferType = bufferDesc.BufferType,
                    cbBuffer = bufferDesc.Data == null ? 0U : (uint)bufferDesc.Data.Length,
                    pvBuffer = ptr2
                }, ptr, false);
                if (bufferDesc.Data != null)
                {
                    System.Runtime.InteropServices.Marshal.Copy(bufferDesc.Data, 0, ptr2, bufferDesc.Data.Length);
                }
                // Both cursors advance, so the next entry's struct and data land right after this
                // one's.
                ptr = new IntPtr(ptr.ToInt64() + KeyExchangeAPI.BCryptBuffer.Size);
                ptr2 = new IntPtr(ptr2.ToInt64() + ((bufferDesc.Data != null) ? bufferDesc.Data.Length : 0));
            }
        }

        /// <summary>
        /// One parameter: its BCrypt buffer type and its raw bytes, where null means empty.
        /// </summary>
        protected struct BufferDesc
        {
            public KeyExchangeAPI.BCryptBufferType BufferType;
            public byte[] Data;
        }
    }
}
