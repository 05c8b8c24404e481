namespace Obrotro.DeliveryServices.Security.Certificates
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography.X509Certificates;
    using Obrotro.DeliveryServices.Framework.Deployment.Utilities;
    using Obrotro.DeliveryServices.Security.Certificates.Abstractions;
    using Obrotro.DeliveryServices.Security.Diagnostics;
    using Obrotro.DeliveryServices.Security.Native;
    using Obrotro.DeliveryServices.Security.Properties;

    /// <summary>
    /// Provides methods for working with X.509 certificates.
    /// </summary>
    [Localizable(false)]
    public static class SelfSignedCertificate
    {
        /// <summary>
        /// Signature algorithm object identifiers; one of them is passed to the native call as
        /// pszObjId.
        /// </summary>
        public static string sha1RSA = "1.2.840.113549.1.1.5";
        public static string sha256RSA = "1.2.840.113549.1.1.11";
        public static string sha384RSA = "1.2.840.113549.1.1.12";
        public static string sha512RSA = "1.2.840.113549.1.1.13";

        /// <summary>
        /// The default keyLength to be used when creating certificate key pairs.
        /// </summary>
        public static uint DefaultKeyLength = 2048;

        /// <summary>
        /// The default object identifier of the algorithm to be used for certificate signing.
        /// </summary>
        public static string DefaultSigningAlgorithm = SelfSignedCertificate.sha256RSA;

        /// <summary>
        /// The default setting with regard to a KeyPair's ability to export their private key.
        /// </summary>
        public static bool DefaultExportable = true;

        /// <summary>
        /// The default type of provider that will be used when creating and signing certificates (see CryptAcquireContext())
        /// </summary>
        public static uint DefaultProviderType = NativeMethods.PROV_RSA_AES;

        /// <summary>
        /// The certificate and message encoding flags are combined, as CertStrToName expects.
        /// </summary>
        private const uint X509_PKCS7_ASN_Encoding = 0x00000001 | 0x00010000;
        private const uint CERT_X500_NAME_STR = 3;

        /// <summary>
        /// Create a self-signed certificate with the specified X500 Subject Name.
        /// </summary>
        /// <param name="X500">An X500 Subject Name</param>
        /// <param name="duration">The time period the certificate will be valid for</param>
        /// <returns>An X509Certificate2 object.</returns>
        public static X509Certificate2 Create(string X500, TimeSpan duration)
        {
            // A zero duration passes this check; only negative durations are rejected.
            if (duration < new TimeSpan(0))
            {
                throw new ArgumentException(Resources.CertificateLifetimeMustBePositive);
            }
            // The expiry is relative to CoreUtilities.SystemTime, which is also the clock the
            // overload below uses for the start time.
            return Create(X500, CoreUtilities.SystemTime.Now + duration);
        }

        /// <summary>
        /// Create a self-signed certificate with the X500 Subject Name.
        /// </summary>
        /// <param name="X500">An X500 Subject Name.</param>
        /// <param name="end">The expiration time of the certificate returned as an object of type DateTime.</param>
        /// <returns>An X509Certificate2 object.</returns>
        public static X509Certificate2 Create(string X500, DateTime end)
        {
            return Create(X500, end, DefaultKeyLength, DefaultSigningAlgorithm, DefaultProviderType, DefaultExportable);
        }

        /// <summary>
        /// Create a self-signed certificate with the specified X500 Subject Name.
        /// </summary>
        /// <param name="X500">The X500 Subject Name.</param>
        /// <param name="end">The expiration time of the certificate.</param>
        /// <param name="keyLength">The length of the key to be generated for the key container in bits.</param>
        /// <param name="algorithm">The cryptographic algorithm to be used.</param>
        /// <param name="providerType">The type of provider to use when generating the cryptographic keys (see CryptAcquireContext())</param>
        /// <param name="exportable">Indicates whether the private key is exportable.</param>
        /// <exception cref="System.ArgumentOutOfRangeException">If "providerType" is out of range from 1 to MAXDWORD.</exception>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Cleanup required.")]
        public static X509Certificate2 Create(string X500, DateTime end, uint keyLength, string algorithm, uint providerType, bool exportable)
        {
            if (string.IsNullOrEmpty(X500))
            {
                throw new ArgumentNullException("X500");
            }

            if (string.IsNullOrEmpty(algorithm))
            {
                throw new ArgumentNullException("algorithm");
            }

            // This value becomes the certificate's NotBefore, and it must not be later than end.
            var start = CoreUtilities.SystemTime.Now;
            if (start > end)
            {
                throw new ArgumentException(Resources.EndDateInPast);
            }

            var tracer = Diagnostics.Trace.Tracer;

            X509Certificate2 certificate = null;

            // ReSharper disable RedundantAssignment
            var startTime = NativeMethods.ToSystemTime(start.ToUniversalTime());
            // Native validity times are expressed in UTC.
            var endTime = NativeMethods.ToSystemTime(end.ToUniversalTime());
            // ReSharper restore RedundantAssignment

            var containerName = Guid.NewGuid().ToString();
            // The handle is reused for two different pinned objects; the finally block frees
            // whichever one is still allocated.
            GCHandle handle = new GCHandle();
            IntPtr hProv = IntPtr.Zero;
            IntPtr hKey = IntPtr.Zero;
            IntPtr hCert = IntPtr.Zero;

            // The cleanup in the finally block runs as a constrained region, so the native handles
            // are still released when an exception is thrown.
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                // Acquire a cryptographic service provider reference to the cryptographic service provider (CSP)
                // to create the key in and be used to sign the certificate - CRYPT_NEWKEYSET will create a new key container.
                NativeMethods.Check(NativeMethods.CryptAcquireContextW(
                    out hProv,
                    containerName,
                    null,
                    providerType,
                    40));

                // CryptGenKey takes the key length in bits in the upper 16 bits of its flags. For
                // example, 2048 << 16 = 0x08000000.
                uint flags = keyLength << 16;
                if (exportable)
                {
                    flags |= NativeMethods.CRYPT_EXPORTABLE;
                }

                // Create the public / private key pair.
                NativeMethods.Check(NativeMethods.CryptGenKey(
                    hProv,
                    NativeMethods.AT_KEYEXCHANGE,
                    flags,
                    out hKey));

                // cb starts at 0 so that the first pass only reports the buffer size that is
                // needed.
                int cb = 0;
                IntPtr msg;

                // First pass of CertStrToName to determine the size of the buffer to hold the encoded subject name.
                handle = GCHandle.Alloc(X500, GCHandleType.Pinned);

                // With a null output buffer this call only writes the required byte count into cb.
                if (!NativeMethods.CertStrToNameW(
                        SelfSignedCertificate.X509_PKCS7_ASN_Encoding,
                        handle.AddrOfPinnedObject(),
                        SelfSignedCertificate.CERT_X500_NAME_STR,
                        IntPtr.Zero,
                        null,
                        ref cb,
                        out msg))
                {
                    string err = Marshal.PtrToStringUni(msg);
                    tracer.WriteError("SelfSignedCertificate.Create() Failed to convert X500 name: {0}. Error was {1}", X500, err);
                    throw new ArgumentException(err);
                }

                // The buffer is sized exactly from the first pass; the second pass fills it and
                // may update cb again.
                byte[] encodedSubjectName = new byte[cb];

                // Second pass of CertStrToName to encode the subject name to be used.
                if (!NativeMethods.CertStrToNameW(
                        SelfSignedCertificate.X509_PKCS7_ASN_Encoding,
                        handle.AddrOfPinnedObject(),
                        SelfSignedCertificate.CERT_X500_NAME_STR,
                        IntPtr.Zero,
                        encodedSubjectName,
                        ref cb,
                        out msg))
                {
                    string err = Marshal.PtrToStringUni(msg);
                    tracer.WriteError("SelfSignedCertificate.Create() Failed to convert X500 name: {0}. Error was {1}", X500, err);
                    throw new ArgumentException(err);
                }

                // The pinned string is no longer needed. Freeing it before re-pinning keeps the
                // single handle variable valid for the finally block.
                handle.Free();
                handle = GCHandle.Alloc(encodedSubjectName, GCHandleType.Pinned);

                // The blob points into the pinned array, so the array must stay pinned until
                // CertCreateSelfSignCertificate returns.
                NativeMethods.CryptoApiBlob blob = new NativeMethods.CryptoApiBlob(encodedSubjectName.Length, handle.AddrOfPinnedObject());

                // This links the certificate to the new key container. KeySpec must match the
                // AT_KEYEXCHANGE key generated above, or the certificate will not find its private
                // key.
                NativeMethods.CryptKeyProviderInformation providerInfo = new NativeMethods.CryptKeyProviderInformation
                {
                    ContainerName = containerName,
                    ProviderType = providerType,
                    Flags = 32,
                    KeySpec = NativeMethods.AT_KEYEXCHANGE
                };

                NativeMethods.CryptAlgorithmIdentifier algorithmIdentifier = new NativeMethods.CryptAlgorithmIdentifier
                {
                    pszObjId = algorithm
                };

                // The signature algorithm takes no parameters.
                algorithmIdentifier.Parameters.DataLength = 0;
                algorithmIdentifier.Parameters.Data = IntPtr.Zero;
                
                hCert = NativeMethods.CertCreateSelfSignCertificate(hProv, ref blob, 0, ref providerInfo, ref algorithmIdentifier, ref startTime, ref endTime, IntPtr.Zero);
                NativeMethods.Check(hCert != IntPtr.Zero);
                
                // Freed here on success; the IsAllocated check in the finally block prevents a
                // second Free.
                handle.Free();
            }
            finally
            {
                // The certificate is built from the native context before the key and provider
                // handles below are released.
                if (hCert != IntPtr.Zero)
                {
                    certificate = new X509Certificate2(hCert);
                }

                if (handle.IsAllocated)
                {
                    handle.Free();
                }

                // Releasing the key and context handles closes them only; the key container itself
                // remains, and the certificate uses it.
                if (hKey != IntPtr.Zero)
                {
                    NativeMethods.CryptDestroyKey(hKey);
                }

                if (hProv != IntPtr.Zero)
                {
                    NativeMethods.CryptReleaseContext(hProv, 0);
                }
            }

            // The result is null only if no certificate context was created, and that path throws
            // before reaching here.
            return certificate;
        }

        /// <summary>
        /// Create a self-signed certificate with the specified Friendly Name and X500 Subject Name.
        /// </summary>
        /// <param name="X500">The X500 Subject Name.</param>
        /// <param name="friendlyName">The Friendly Name.</param>
        /// <param name="expires">The time at which the certificate expires.</param>
        /// <param name="store">Whether the new certificate should be inserted into the Delivery Service certificate store.</param>
        /// <param name="keyLength">The length of the key to be generated for the key container.</param>
        /// <param name="algorithm">The cryptographic algorithm to be used.</param>
        /// <param name="providerType">The type of provider to use when generating the cryptographic keys (see CryptAcquireContext())</param>
        /// <param name="exportable">Indicates whether the private key is exportable.</param>
        /// <exception cref="System.ArgumentOutOfRangeException">If "providerType" is out of range from 1 to MAXDWORD.</exception>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1054:UriParametersShouldNotBeStrings",
            MessageId = "3#",
            Justification = "FXCop is confusing 'algorithm' with the System.Uri class.")]
        public static X509Certificate2 Create(
            string X500, 
            string friendlyName, 
            DateTime expires, 
            bool store = false,
            uint keyLength = 0, 
            string algorithm = null, 
            uint providerType = 0, 
            bool exportable=true)
        {
            if (string.IsNullOrEmpty(X500))
            {
                throw new ArgumentNullException("X500");
            }

            if (string.IsNullOrEmpty(friendlyName))
            {
                throw new ArgumentNullException("friendlyName");
            }

            // A null algorithm, a zero provider type or a zero key length all mean "use the
            // matching static default".
            if (string.IsNullOrEmpty(algorithm))
            {
                algorithm = DefaultSigningAlgorithm;
            }

            if (providerType == 0)
            {
                providerType = DefaultProviderType;
            }

            if (keyLength == 0)
            {
                keyLength = DefaultKeyLength;
            }

            if (friendlyName == null)
            {
                throw new ArgumentNullException("friendlyName");
            }

            // The non-default overload runs its own checks on X500, algorithm and the end date.
            var certificate = Create(X500, expires, keyLength, algorithm, providerType, exportable);
            if (certificate != null)
            {
                certificate.FriendlyName = friendlyName;
                // The local Administrators group is granted read access to each new private key.
                // This step throws for keys that are not RSA CSP keys.
                if (certificate.HasPrivateKey)
                {
                    certificate.AddReadAccessToPrivateKey(NTAccountExtensions.LocalAdministratorsGroup.Value);
                }

                // Adding to the store happens after the friendly name and the key access are set,
                // so the stored certificate carries both.
                if (store)
                {
                    new CertificateStoreBase().AddCertificate(certificate);
                }
            }

            return certificate;
        }
    }
}
