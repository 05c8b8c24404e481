using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using System.Security;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Security.Cryptography.Algorithm.KeyExchange
{
    /// <summary>
    /// Defines enumeration values used with the cryptography API
    /// </summary>
    [Localizable(false)]
    public static class KeyExchangeAPI
    {
        #region Constants

        /// <summary>
        /// Defined in BCrypt.h
        /// </summary>
        public const uint BCRYPTBUFFER_VERSION = 0;

        /// <summary>
        /// Defined in BCrypt.h
        /// </summary>
        public const uint BCRYPT_DH_PUBLIC_MAGIC = 0x42504844;

        /// <summary>
        /// Defined in BCrypt.h
        /// </summary>
        public const uint BCRYPT_DH_PRIVATE_MAGIC = 0x56504844;

        #endregion Constants

        #region Win32 Functions

        /// <summary>
        /// Opens a handle to the specified algorithm provider.
        /// </summary>
        /// <param name="phAlgorithm">A pointer to the address of a BCRYPT_ALG_HANDLE variable that receives a handle to the opened algorithm provider.</param>
        /// <param name="pszAlgId">A null-terminated Unicode string that identifies the requested algorithm.</param>
        /// <param name="pszImplementation">A null-terminated Unicode string that identifies the specific provider to load. This parameter can be NULL to indicate the default provider should be loaded.</param>
        /// <param name="dwFlags">Flags that modify the behavior of this function.</param>
        /// <returns>A NTSTATUS error code.</returns>
        [DllImport("bcrypt.dll")]
        public static extern uint BCryptOpenAlgorithmProvider(out SafeBCryptAlgorithmHandle phAlgorithm, [MarshalAs(UnmanagedType.LPWStr)] String pszAlgId, [MarshalAs(UnmanagedType.LPWStr)] String pszImplementation, AlgorithmProviderOptions dwFlags);

        /// <summary>
        /// Generates an asymmetric key pair.
        /// </summary>
        /// <param name="phAlgorithm">The BCRYPT_ALG_HANDLE variable that receives a handle to the asymmetric key.</param>
        /// <param name="phKey">The BCRYPT_ALG_HANDLE variable generated asymmetric key.</param>
        /// <param name="dwLength">The Length, in bits, of the asymmetric key to generate.</param>
        /// <param name="dwFalgs">Flags that modify the behavior of this function.</param>
        /// <returns>A NTSTATUS error code.</returns>
        [DllImport("bcrypt.dll")]
        public static extern uint BCryptGenerateKeyPair([In, Out] SafeBCryptAlgorithmHandle phAlgorithm, out SafeBCryptKeyHandle phKey, uint dwLength, uint dwFalgs);

        /// <summary>
        /// Adds a property to the end of the list of properties for a CNG object.
        /// </summary>
        /// <param name="phAlgorithm">A handle to the CNG object</param>
        /// <param name="pszProperty">A pointer to a null-terminated Unicode string that contains the name of the property being set.</param>
        /// <param name="pbInput">A pointer to a buffer that contains the value of the new property.</param>
        /// <param name="cbInput">The size, in bytes, of the pbInput buffer.</param>
        /// <param name="dwFlags">Flags that modify the behavior of this function.</param>
        /// <returns>A NTSTATUS error code.</returns>
        [DllImport("bcrypt.dll")]
        public static extern uint BCryptSetProperty([In, Out]SafeBCryptKeyHandle phAlgorithm, [MarshalAs(UnmanagedType.LPWStr)] string pszProperty, IntPtr pbInput, uint cbInput, uint dwFlags);

        /// <summary>
        /// Finalizes a key pair.
        /// </summary>
        /// <param name="hKey">A handle to the encapsulation or signature key data structure to be manipulated.</param>
        /// <param name="dwFlags">A bit flag that modifies the behavior of this function.</param>
        /// <returns>A NTSTATUS error code.</returns>
        [DllImport("bcrypt.dll")]
        public static extern uint BCryptFinalizeKeyPair([In, Out]SafeBCryptKeyHandle hKey, uint dwFlags);

        /// <summary>
        /// Exports a key to a memory blob.
        /// </summary>
        /// <param name="hKey">The handle of the key to be exported.</param>
        /// <param name="hExportKey">The handle of a key encryption key that is used to wrap the key being exported.</param>
        /// <param name="pszBlobType">A null-terminated Unicode string that specifies the format of the key to export.</param>
        /// <param name="pbOutput">The address of a buffer that receives the key blob.</param>
        /// <param name="cbOutput">The size, in bytes, of the buffer pointed to by the pbOutput parameter.</param>
        /// <param name="cbResult">The address of a variable that receives the number of bytes that were copied to the buffer.</param>
        /// <param name="dwFlags">Flags that modify the behavior of this function.</param>
        /// <returns>A NTSTATUS error code.</returns>
        [DllImport("bcrypt.dll")]
        public static extern uint BCryptExportKey(SafeBCryptKeyHandle hKey, IntPtr hExportKey, [MarshalAs(UnmanagedType.LPWStr)] String pszBlobType, [In, Out]byte[] pbOutput, uint cbOutput, ref uint cbResult, uint dwFlags);

        /// <summary>
        /// Imports a public/private key pair from a key blob.
        /// </summary>
        /// <param name="phAlgorithm">The handle of the algorithm provider.</param>
        /// <param name="hImportKey">The key blob decryption key.</param>
        /// <param name="pszBlobType">A null-terminated Unicode string that specifies the type of key blob.</param>
        /// <param name="phKey">The address of a BCRYPT_KEY_HANDLE variable that receives the imported key handle.</param>
        /// <param name="pbInput">The address of a buffer that contains the key blob to import.</param>
        /// <param name="cbInput">The size, in bytes, of the buffer pointed to by the pbInput parameter.</param>
        /// <param name="dwFlags">Flags that modify the behavior of this function.</param>
        /// <returns>A NTSTATUS error code.</returns>
        [DllImport("bcrypt.dll")]
        public static extern uint BCryptImportKeyPair(SafeBCryptAlgorithmHandle phAlgorithm, [In, Out]IntPtr hImportKey, [MarshalAs(UnmanagedType.LPWStr)] String pszBlobType, out SafeBCryptKeyHandle phKey, [In, Out]byte[] pbInput, uint cbInput, uint dwFlags);

        /// <summary>
        /// Agreement function that provides the derivation key capability to cryptographic providers.
        /// </summary>
        /// <param name="hPrivateKey">The address of a BCRYPT_KEY_HANDLE variable that receives the private key handle.</param>
        /// <param name="hPublicKey">A handle to the public key to be agreed upon.</param>
        /// <param name="hSecret">A pointer to a value that receives the key agreement secret handle.</param>
        /// <param name="flags">Flags that modify the behavior of this function.</param>
        /// <returns>A NTSTATUS error code.</returns>
        [DllImport("bcrypt.dll")]
        public static extern uint BCryptSecretAgreement(SafeBCryptKeyHandle hPrivateKey, SafeBCryptKeyHandle hPublicKey, out SafeBCryptSecretHandle hSecret, uint flags);

        /// <summary>
        /// Derives a key from a hash value.
        /// </summary>
        /// <param name="hSharedSecret">The handle of a secret agreement.</param>
        /// <param name="pwszKDF">A NULL-terminated string that identifies the key derivation function to be used.</param>
        /// <param name="ParameterList">A pointer to a BCryptBufferDesc structure that contains key derivation parameters.</param>
        /// <param name="pbDerivedKey">The address of a buffer that receives the derived keying material.</param>
        /// <param name="cbDerivedKey">The size, in bytes, of the buffer that receives the derived keying material. </param>
        /// <param name="pcbResult">A pointer to a ULONG value that is the exact count of bytes that are copied or copied to the buffer.</param>
        /// <param name="Flags">Flags that modify the behavior of this function. </param>
        /// <returns>A NTSTATUS error code.</returns>
        [DllImport("bcrypt.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern uint BCryptDeriveKey(SafeBCryptSecretHandle hSharedSecret, [MarshalAs(UnmanagedType.LPWStr)] string pwszKDF, IntPtr ParameterList, [In, Out] byte[] pbDerivedKey, uint cbDerivedKey, out uint pcbResult, DeriveKeyFlags Flags);

        /// <summary>
        /// Generates a secret symmetric key from a secret value for a symmetric algorithm.
        /// </summary>
        /// <param name="hAlgorithm">The handle of the symmetric algorithm that will use the generated key. This handle is obtained from the BCryptOpenAlgorithmProvider function.</param>
        /// <param name="hKey">The address of a variable that receives the symmetric key.</param>
        /// <param name="pbKeyObject">The address of a buffer that receives the key object for the algorithm.</param>
        /// <param name="cbKeyObject">The size, in bytes, of the buffer pointed to by the pbKeyObject parameter.</param>
        /// <param name="pbSecret">The address of a buffer that contains the secret value to set on the opaque key handle.</param>
        /// <param name="cbSecret">The size, in bytes, of the buffer pointed to by the pbSecret parameter.</param>
        /// <param name="dwFlags">Flags that modify the behavior of this function.</param>
        /// <returns>A NTSTATUS error code.</returns>
        [DllImport("bcrypt.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern uint BCryptGenerateSymmetricKey(SafeBCryptAlgorithmHandle hAlgorithm, out SafeBCryptKeyHandle hKey, [Out] byte[] pbKeyObject, [In] Int32 cbKeyObject, [In] Byte[] pbSecret, [In] Int32 cbSecret, [In] Int32 dwFlags);

        /// <summary>
        /// Derives a key based on a hashed shared secret and a set of parameters.
        /// </summary>
        /// <param name="hKey">The handle of the intermediate key used to construct the shared pre-key.</param>
        /// <param name="ParameterList">A pointer to a BCryptBufferDesc structure that contains key derivation function parameters.</param>
        /// <param name="pbDerivedKey">The address of a buffer that receives the generated derived key.</param>
        /// <param name="cbDerivedKey">The size, in bytes, of the buffer pointed to by the pbDerivedKey parameter.</param>
        /// <param name="pcbResult">A pointer to a ULONG value that is the exact count of bytes that are copied or copied to the buffer.</param>
        /// <param name="Flags">Flags that modify the behavior of this function.</param>
        /// <returns>A NTSTATUS error code.</returns>
        [DllImport("bcrypt.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern uint BCryptKeyDerivation(SafeBCryptKeyHandle hKey, IntPtr ParameterList, [In, Out] byte[] pbDerivedKey, uint cbDerivedKey, out uint pcbResult, KeyDerivationFlags Flags);

        /// <summary>
        /// Determines if a return (<see cref="uint"/>) has erred or succeeded.
        /// </summary>
        /// <param name="errorCode">A <see cref="uint"/> handle</param>
        /// <returns>Returns <see cref="bool"/> value.</returns>
        public static bool NT_SUCCESS(uint errorCode)
        {
            // NTSTATUS reports success as zero, so this test accepts only exactly zero. Any other
            // value counts as failure here, including the nonzero informational and warning codes
            // that the NT_SUCCESS macro in the native headers would treat as success. Every
            // wrapper in this file returns the raw status and leaves the check to its caller. The
            // release methods below pass this result straight back as their own success flag, so a
            // nonzero close status is reported as a failed release.
            return errorCode == 0;
        }

        #endregion Win32 Functions

        #region Types

        /// <summary>
        /// Defined in bcryptypes.h
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct BCryptBufferDesc
        {
            /// <summary>
            /// Defines the version of the structure.
            /// </summary>
            public uint ulVersion;

            /// <summary>
            /// Defines the number of BCryptBuffer structures contained in the buffer.
            /// </summary>
            public uint cBuffers;

            /// <summary>
            /// Points to the memory block that contains BCryptBuffer structures.
            /// </summary>
            public IntPtr pBuffers;

            /// <summary>
            /// Stores the size of this structure.
            /// </summary>
            public static readonly int Size;

            /// <summary>
            /// Static constructor for the BCryptBufferDesc structure.
            /// </summary>
            static BCryptBufferDesc()
            {
                // The size is computed once, when the type is first used, by marshalling the
                // layout declared above. It is therefore 4 + 4 + the pointer size, with padding:
                // 16 bytes in a 64-bit process and 12 bytes in a 32-bit one. Code that lays out a
                // descriptor in unmanaged memory should read this value rather than hard-code
                // either number. Reordering or adding fields changes the size and breaks the
                // layout that bcrypt.dll expects.
                Size = Marshal.SizeOf(typeof(BCryptBufferDesc));
            }
        }

        /// <summary>
        /// Defined in bcryptypes.h
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct BCryptBuffer
        {
            /// <summary>
            /// Defines the size, in bytes, of the buffer.
            /// </summary>
            public uint cbBuffer;

            /// <summary>
            /// Defines the type of buffer.
            /// </summary>
            public BCryptBufferType BufferType;

            /// <summary>
            /// Points to the first byte of a buffer that is exactly cbBuffer bytes in size.
            /// </summary>
            public IntPtr pvBuffer;

            /// <summary>
            /// Stores the size of this structure.
            /// </summary>
            public static readonly int Size;

            /// <summary>
            /// Static constructor for the BCryptBuffer structure.
            /// </summary>
            static BCryptBuffer()
            {
                // As with BCryptBufferDesc, the size depends on the process bitness. A uint, a
                // uint-backed enum and a pointer give 16 bytes on 64-bit and 12 bytes on 32-bit.
                // An array of these structures must be packed using this stride. The field order
                // cbBuffer, BufferType, pvBuffer must match the native structure exactly.
                Size = Marshal.SizeOf(typeof(BCryptBuffer));
            }
        }

        #endregion Types

        #region Handles

        /// <summary>
        /// Defines a <see cref="SafeBCryptAlgorithmHandle"/> class that
        /// manages a predefined handle to the CryptoAPI SafeBCryptAlgorithmHandle.
        /// </summary>
        [SecurityCritical(SecurityCriticalScope.Everything)]
        public class SafeBCryptAlgorithmHandle : SafeHandleZeroOrMinusOneIsInvalid
        {
            /// <summary>
            /// Closes a CNG algorithm handle.
            /// </summary>
            /// <param name="hAlgorithm">The handle of the CNG algorithm provider to be closed.</param>
            /// <param name="flags">Flags that modify the operation of this function.</param>
            /// <returns>The function returns an NTSTATUS code that indicates the success or failure of the function.</returns>
            [DllImport("bcrypt.dll")]
            [ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
            [SuppressUnmanagedCodeSecurityAttribute]
            private static extern uint BCryptCloseAlgorithmProvider(IntPtr hAlgorithm, int flags);

            /// <summary>
            /// Initializes a new instance of the <see cref="SafeBCryptAlgorithmHandle"/> class.
            /// </summary>
            private SafeBCryptAlgorithmHandle()
                : base(true)
            {
            }

            /// <summary>
            /// When overridden in an derived class, executes the code required to free the handle.
            /// </summary>
            /// <returns>true if the handle is released successfully; otherwise, in the event of a catastrophic failure, false. In this case, generates a releaseHandleFailed MDA Managed Debugger Assistant.</returns>
            protected override bool ReleaseHandle()
            {
                // ReleaseHandle is only called by the SafeHandle machinery when the handle is
                // neither 0 nor -1, as decided by the base class. The flags argument must be zero
                // for this close call. A nonzero status makes this method return false, which the
                // runtime reports as a failed release instead of throwing.
                return KeyExchangeAPI.NT_SUCCESS(BCryptCloseAlgorithmProvider(handle, 0));
            }
        }

        /// <summary>
        /// Defines a class that manages a predefined handle to CryptoAPI key.
        /// </summary>
        [SecurityCritical(SecurityCriticalScope.Everything)]
        public class SafeBCryptKeyHandle : SafeHandleWithBuffer
        {
            /// <summary>
            ///  Destroys a CNG key object.
            /// </summary>
            /// <param name="hKey">The handle of the key to be destroyed.</param>
            /// <returns>The function returns an NTSTATUS code that indicates the success or failure of the function.</returns>
            [DllImport("bcrypt.dll")]
            [ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
            [SuppressUnmanagedCodeSecurityAttribute]
            private static extern uint BCryptDestroyKey(IntPtr hKey);

            /// <summary>
            /// Releases the native handle.
            /// </summary>
            /// <returns>Returns true if this operation was successful.</returns>
            [ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
            protected override bool ReleaseNativeHandle()
            {
                // This is reached only from SafeHandleWithBuffer.ReleaseHandle, and only when the
                // native handle is nonzero. Any attached data buffer is freed separately by the
                // base class, after this call returns. Whatever the key handle points into must
                // therefore still be valid at this point.
                return KeyExchangeAPI.NT_SUCCESS(BCryptDestroyKey(handle));
            }
        }

        /// <summary>
        /// Defines a class that manages a predefined handle to CryptoAPI key.
        /// </summary>
        [SecurityCritical(SecurityCriticalScope.Everything)]
        public class SafeBCryptSecretHandle : SafeHandleWithBuffer
        {
            /// <summary>
            ///  Destroys a CNG secret object.
            /// </summary>
            /// <param name="hKey">The handle of the key to be destroyed.</param>
            /// <returns>The function returns an NTSTATUS code that indicates the success or failure of the function.</returns>
            [DllImport("bcrypt.dll")]
            [ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
            [SuppressUnmanagedCodeSecurityAttribute]
            private static extern uint BCryptDestroySecret(IntPtr hKey);

            /// <summary>
            /// Releases the native handle.
            /// </summary>
            /// <returns>Returns true if this operation was successful.</returns>
            [ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
            protected override bool ReleaseNativeHandle()
            {
                // The secret handle here comes from BCryptSecretAgreement and is destroyed with
                // BCryptDestroySecret, not BCryptDestroyKey. Swapping the two destroy calls
                // between this class and the key handle class would hand each handle to the wrong
                // native release function.
                return KeyExchangeAPI.NT_SUCCESS(BCryptDestroySecret(handle));
            }
        }

        #endregion Handles

        #region Enums

        /// <summary>
        /// A set of bit flags that describe options for the function that opens an algorithm provider.
        /// </summary>
        [Flags]
        public enum AlgorithmProviderOptions : int
        {
            /// <summary>
            /// No flags.
            /// </summary>
            None = 0x0,

            /// <summary>
            /// Indicates that the CNG dispatch provider should be used as opposed to an algorithm provider.
            /// </summary>
            BCRYPT_PROV_DISPATCH = 0x00000001,
        }

        /// <summary>
        /// Defined in BCrypt.h
        /// </summary>
        [Flags]
        public enum DeriveKeyFlags
        {
            /// <summary>
            /// None means the secret is used as the KDF input in the ordinary way.
            /// </summary>
            None = 0,
            /// <summary>
            /// When this flag is set, the agreed secret itself becomes the HMAC key, in place of a
            /// KDF_HMAC_KEY buffer. It is only meaningful together with the HMAC key derivation
            /// function.
            /// </summary>
            KDF_USE_SECRET_AS_HMAC_KEY_FLAG = 0x00000001,
        }
        /// <summary>
        /// A set of bit flags that describe options to be used by the BCryptKeyDerivation function.
        /// </summary>
        [Flags]
        public enum KeyDerivationFlags
        {
            /// <summary>
            /// None is the value passed in the normal case. The AES compatibility flag is a
            /// separate bit, so the two can be combined with bitwise OR.
            /// </summary>
            None = 0,
            /// <summary>
            /// Indicates that the Advanced Encryption Standard (AES) algorithm should be used for symmetric key wrapping as a compatibility option.
            /// </summary>
            BCRYPT_CAPI_AES_FLAG = 0x00000010,
        }

        /// <summary>
        /// Describes the type of a <see cref="BCryptBuffer"/>.
        /// </summary>
        [Flags]
        public enum BCryptBufferType : uint
        {
            /// <summary>
            /// Defines the hash algorithm to use for a key derivation. <see cref="BCryptBuffer"/> points to a null-terminated Unicode string that contains the name of the hash algorithm.
            /// </summary>
            KDF_HASH_ALGORITHM = 0x00000000,

            /// <summary>
            /// Defines the key derivation function used; <see cref="BCryptBuffer"/> points to a ULONG value that is one of the following strings.
            /// </summary>
            KDF_SECRET_PREPEND = 0x00000001,

            /// <summary>
            /// Defines the key derivation function used; <see cref="BCryptBuffer"/> points to a ULONG value that is one of the following strings.
            /// </summary>
            KDF_SECRET_APPEND = 0x00000002,

            /// <summary>
            /// Specifies the HMAC key used in the key derivation; <see cref="BCryptBuffer"/> points to an array of bytes containing the key.
            /// </summary>
            KDF_HMAC_KEY = 0x00000003,

            /// <summary>
            /// Specifies the TLS PRF label used in the key derivation; <see cref="BCryptBuffer"/> points to an array of bytes containing the TLS PRF label.
            /// </summary>
            KDF_TLS_PRF_LABEL = 0x00000004,

            /// <summary>
            /// Specifies the TLS PRF seed used in the key derivation; <see cref="BCryptBuffer"/> points to an array of bytes containing the TLS PRF seed.
            /// </summary>
            KDF_TLS_PRF_SEED = 0x00000005,

            /// <summary>
            /// Specifies the secret handle for creating the secret used in the key derivation; <see cref="BCryptBuffer"/> points to a handle to an <see cref="SafeBCryptSecretHandle"/>.
            /// </summary>
            KDF_SECRET_HANDLE = 0x00000006,

            /// <summary>
            /// Specifies the TLS Protocol used in the key derivation; <see cref="BCryptBuffer"/> points to a ULONG value.
            /// </summary>
            KDF_TLS_PRF_PROTOCOL = 0x00000007,

            /// <summary>
            /// Specifies the algorithm ID for key derivation; <see cref="BCryptBuffer"/> points to a null-terminated Unicode string.
            /// </summary>
            KDF_ALGORITHMID = 0x00000008,

            /// <summary>
            ///Specifies the PartyUInfo used in the key derivation; <see cref="BCryptBuffer"/> points to an array of bytes.
            /// </summary>
            KDF_PARTYUINFO = 0x00000009,

            /// <summary>
            /// Specifies the PartyVInfo used in the key derivation; <see cref="BCryptBuffer"/> points to an array of bytes.
            /// </summary>
            KDF_PARTYVINFO = 0x0000000A,

            /// <summary>
            /// Specifies the SuppPubInfo used in the key derivation; <see cref="BCryptBuffer"/> points to an array of bytes.
            /// </summary>
            KDF_SUPPPUBINFO = 0x0000000B,

            /// <summary>
            /// Specifies the SuppPrivInfo used in the key derivation; <see cref="BCryptBuffer"/> points to an array of bytes.
            /// </summary>
            KDF_SUPPPRIVINFO = 0x0000000C,

            /// <summary>
            /// Specifies the label used in the key derivation; <see cref="BCryptBuffer"/> points to an array of bytes containing the label.
            /// </summary>
            KDF_LABEL = 0x0000000D,

            /// <summary>
            /// Specifies the context used in the key derivation; <see cref="BCryptBuffer"/> points to an array of bytes containing the context.
            /// </summary>
            KDF_CONTEXT = 0x0000000E,

            /// <summary>
            /// Specifies a salt value for key derivation; <see cref="BCryptBuffer"/> points to an array of bytes containing the salt.
            /// </summary>
            KDF_SALT = 0x0000000F,

            /// <summary>
            /// Specifies the number of iterations to perform (PBKDF2 only); <see cref="BCryptBuffer"/> points to a ULONG value.
            /// </summary>
            KDF_ITERATION_COUNT = 0x00000010,
        }

        #endregion Enums

        #region Strings

        /// <summary>
        /// Defined in nCrypt.h and BCrypt.h
        /// </summary>
        public static class ProviderName
        {
            /// <summary>
            /// Microsoft Primitive Provider
            /// </summary>
            public const string MS_PRIMITIVE_PROVIDER = "Microsoft Primitive Provider";
        }

        /// <summary>
        /// Defined in BCrypt.h
        /// </summary>
        public static class PropertyIdentifier
        {
            /// <summary>
            /// Name - The BCryptGetProperty functions are used to read properties of a key object. The following table lists the valid properties.
            /// </summary>
            public const string BCRYPT_ALGORITHM_NAME = "AlgorithmName";

            /// <summary>
            /// Determines or receives an authentication tag length, in bytes.
            /// </summary>
            public const string BCRYPT_AUTH_TAG_LENGTH = "AuthTagLength";

            /// <summary>
            /// The block cipher block size, in bytes.
            /// </summary>
            public const string BCRYPT_BLOCK_LENGTH = "BlockLength";

            /// <summary>
            /// Enumerates the block sizes supported by the algorithm provider.
            /// </summary>
            public const string BCRYPT_BLOCK_SIZE_LIST = "BlockSizeList";

            /// <summary>
            /// Determines or receives the string that identifies the cipher chaining mode.
            /// </summary>
            public const string BCRYPT_CHAINING_MODE = "ChainingMode";

            /// <summary>
            /// Determines or receives the Diffie-Hellman parameters of the private and public key values in a key blob.
            /// </summary>
            public const string BCRYPT_DH_PARAMETERS = "DHParameters";

            /// <summary>
            /// Determines or receives the DSA parameters of the private and public key values in a key blob.
            /// </summary>
            public const string BCRYPT_DSA_PARAMETERS = "DSAParameters";

            /// <summary>
            /// Receives the effective number of bits for a cipher context.
            /// </summary>
            public const string BCRYPT_EFFECTIVE_KEY_LENGTH = "EffectiveKeyLength";

            /// <summary>
            /// The block cipher hash block size, in bytes.
            /// </summary>
            public const string BCRYPT_HASH_BLOCK_LENGTH = "HashBlockLength";

            /// <summary>
            /// The size, in bytes, of the hash digest.Not valid for pseudo-handles.
            /// </summary>
            public const string BCRYPT_HASH_LENGTH = "HashDigestLength";

            /// <summary>
            /// Describes the object identifiers supported by the algorithm provider.
            /// </summary>
            public const string BCRYPT_HASH_OID_LIST = "HashOIDList";

            /// <summary>
            /// Contains the initialization vector (IV) for a key.
            /// </summary>
            public const string BCRYPT_INITIALIZATION_VECTOR = "IV";

            /// <summary>
            /// The bit length of a key for asymmetric encryption algorithms.
            /// </summary>
            public const string BCRYPT_KEY_LENGTH = "KeyLength";

            /// <summary>
            /// A <see cref="System.Security.Cryptography.KeySizes"/> structure that describes the key strengths supported by a particular algorithm.
            /// </summary>
            public const string BCRYPT_KEY_LENGTHS = "KeyLengths";

            /// <summary>
            /// A key object's size in bytes.
            /// </summary>
            public const string BCRYPT_KEY_OBJECT_LENGTH = "KeyObjectLength";

            /// <summary>
            /// The Deffie-Helmen strength key length in bytes.
            /// </summary>
            public const string BCRYPT_KEY_STRENGTH = "KeyStrength";

            /// <summary>
            /// The block cipher input block size, in bytes.
            /// </summary>
            public const string BCRYPT_MESSAGE_BLOCK_LENGTH = "MessageBlockLength";

            /// <summary>
            /// The total length of an object, in bytes.
            /// </summary>
            public const string BCRYPT_OBJECT_LENGTH = "ObjectLength";

            /// <summary>
            /// Describes the padding schemes that the algorithm provider supports.
            /// </summary>
            public const string BCRYPT_PADDING_SCHEMES = "PaddingSchemes";

            /// <summary>
            /// Returns a handle to a CNG object's provider.
            /// </summary>
            public const string BCRYPT_PROVIDER_HANDLE = "ProviderHandle";

            /// <summary>
            /// The maximum signature length, in bytes.
            /// </summary>
            public const string BCRYPT_SIGNATURE_LENGTH = "SignatureLength";
        }

        /// <summary>
        /// Define the algorithm names.
        /// Defined in BCrypt.h
        /// </summary>
        public static class AlgorithmName
        {
            /// <summary>
            /// The Diffie-Hellman (DH) algorithm.
            /// </summary>
            public const string BCRYPT_DH_ALGORITHM = "DH";

            /// <summary>
            ///  The elliptic curve Diffie-Hellman algorithm - 256 (ECDH P256) algorithm.
            /// </summary>
            public const string BCRYPT_ECDH_P256_ALGORITHM = "ECDH_P256";

            /// <summary>
            ///  The elliptic curve Diffie-Hellman algorithm - 384 (ECDH P384) algorithm.
            /// </summary>
            public const string BCRYPT_ECDH_P384_ALGORITHM = "ECDH_P384";

            /// <summary>
            /// The elliptic curve Diffie-Hellman algorithm - 521 (ECDH P521) algorithm.
            /// </summary>
            public const string BCRYPT_ECDH_P521_ALGORITHM = "ECDH_P521";

            /// <summary>
            /// The Secure Hash Algorithm 1 (SHA-1) algorithm.
            /// </summary>
            public const string BCRYPT_SHA1_ALGORITHM = "SHA1";

            /// <summary>
            /// The Secure Hash Algorithm 256 (SHA-256) algorithm.
            /// </summary>
            public const string BCRYPT_SHA256_ALGORITHM = "SHA256";

            /// <summary>
            /// The SHA 384 algorithm.
            /// </summary>
            public const string BCRYPT_SHA384_ALGORITHM = "SHA384";

            /// <summary>
            ///  The SHA 512 algorithm.
            /// </summary>
            public const string BCRYPT_SHA512_ALGORITHM = "SHA512";

            /// <summary>
            /// The SP800-108 counter based hashed message authentication code (HMAC) algorithm.
            /// </summary>
            public const string BCRYPT_SP800108_CTR_HMAC_ALGORITHM = "SP800_108_CTR_HMAC";

            /// <summary>
            /// The Password-Based Key Derivation Function (PBKDF2) algorithm.
            /// </summary>
            public const string BCRYPT_PBKDF2_ALGORITHM = "PBKDF2";
        }

        /// <summary>
        /// Contains a list of key derivation function names (KDF names).
        /// Defined in bcrypt.h
        /// </summary>
        public static class KeyDerivationFunction
        {
            /// <summary>
            /// The hash-based KDF.
            /// </summary>
            public const string BCRYPT_KDF_HASH = "HASH";

            /// <summary>
            /// The HMAC-based KDF.
            /// </summary>
            public const string BCRYPT_KDF_HMAC = "HMAC";

            /// <summary>
            /// The TLS 1.0 and TLS 1.1 based KDF .
            /// </summary>
            public const string BCRYPT_KDF_TLS_PRF = "TLS_PRF";

            /// <summary>
            /// The concatenation key derivation function specified in NIST Special Publication 800-56A.
            /// </summary>
            public const string BCRYPT_KDF_SP80056A_CONCAT = "SP800_56A_CONCAT";
        }

        /// <summary>
        ///  Defined in bcryptypes.h
        /// </summary>
        public static class BlobType
        {
            /// <summary>
            /// Diffie-Hellman Public Key BLOB
            /// </summary>
            public const string BCRYPT_DH_PUBLIC_BLOB = "DHPUBLICBLOB";

            /// <summary>
            /// Diffie-Hellman Private Key BLOB
            /// </summary>
            public const string BCRYPT_DH_PRIVATE_BLOB = "DHPRIVATEBLOB";

            /// <summary>
            /// Microsoft CAPI Diffie-Hellman Public Key BLOB
            /// </summary>
            public const string LEGACY_DH_PUBLIC_BLOB = "CAPIDHPUBLICBLOB";

            /// <summary>
            /// Microsoft CAPI Diffie-Hellman Private Key BLOB
            /// </summary>
            public const string LEGACY_DH_PRIVATE_BLOB = "CAPIDHPRIVATEBLOB";
        }

#endregion Strings
    }
}
