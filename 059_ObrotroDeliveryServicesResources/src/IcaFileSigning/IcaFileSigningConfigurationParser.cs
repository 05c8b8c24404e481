using System;
using System.Configuration;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Configuration;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.ResourcesCommon.Configuration;
using Obrotro.DeliveryServices.Security.Certificates.Interfaces;

namespace Obrotro.DeliveryServices.ResourcesCommon.Models.IcaFileSigning
{
    /// <summary>
    /// Parser which parses the ICA file signing configuration from the configuration file.
    /// </summary>
    [System.CLSCompliant(false)]
    public class IcaFileSigningConfigurationParser
    {
        /// <summary>
        /// The default name of the section in the configuration file that contains the ICA file signing configuration.
        /// </summary>
        public static readonly string DefaultIcaFileSigningSectionName = "obrotro.deliveryservices/icaFileSigning";

        private readonly string icaFileSigningSectionName;

        private readonly ICertificateManager certificateManager;

        private static readonly Tracer tracer = IcaFileSigningTraceHelper.Tracer;
        /// <summary>
        /// These are the code signing and server authentication extended key usage OIDs. Either one
        /// satisfies the usage check.
        /// </summary>
        private const string CodeSigningOid = "1.3.6.1.5.5.7.3.3";
        private const string ServerAuthenticationOid = "1.3.6.1.5.5.7.3.1";

        /// <summary>
        /// Initializes a new instance of the <see cref="IcaFileSigningConfigurationParser" /> class.
        /// </summary>
        /// <param name="certificateManager">The certificate manager.</param>
        public IcaFileSigningConfigurationParser(ICertificateManager certificateManager)
            : this(DefaultIcaFileSigningSectionName, certificateManager)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IcaFileSigningConfigurationParser"/> class.
        /// </summary>
        /// <param name="icaFileSigningSectionName">Name of the ICA file signing section.</param>
        /// <param name="certificateManager">The certificate manager.</param>
        public IcaFileSigningConfigurationParser(string icaFileSigningSectionName, ICertificateManager certificateManager)
        {
            // Neither argument is checked. A null manager only fails once signing is enabled, at
            // the certificate lookup.
            this.icaFileSigningSectionName = icaFileSigningSectionName;
            this.certificateManager = certificateManager;
        }

        /// <summary>
        /// Creates the ICA file signer based on the provided configuration.
        /// </summary>
        /// <returns>
        /// The ICA file signer based on the provided configuration.
        /// </returns>
        public IIcaFileSigner CreateIcaFileSigner()
        {
            // A missing section, or one of another type, becomes null through "as". This turns
            // signing off instead of raising an error.
            var icaFileSigningSection = ConfigurationUtil.GetSection(this.icaFileSigningSectionName) as IcaFileSigningConfigurationSection;

            if (icaFileSigningSection == null || !icaFileSigningSection.Enabled)
            {
                return new NullIcaFileSigner();
            }

            /// Parse Certificate ID
            if (string.IsNullOrEmpty(icaFileSigningSection.CertificateId))
            {
                /// Throw a configuration error and Log to ETW
                IcaFileSigningLogger.LogCertificateIdIsNullOrEmptyError();
                // The certificate id is checked before the hash algorithm, so a section missing
                // both reports only the certificate id.
                tracer.WriteError(IcaFileSigningLocaliser.CertificateIdIsNullOrEmpty());
                throw new ConfigurationErrorsException(IcaFileSigningLocaliser.CertificateIdIsNullOrEmpty());
            }

            if (string.IsNullOrEmpty(icaFileSigningSection.HashAlgorithm))
            {
                /// Throw a configuration error and Log to ETW
                IcaFileSigningLogger.LogHashAlgorithmIsNullOrEmptyError();
                tracer.WriteError(IcaFileSigningLocaliser.HashAlgorithmIsNullOrEmpty());
                throw new ConfigurationErrorsException(IcaFileSigningLocaliser.HashAlgorithmIsNullOrEmpty());
            }

            // The name is lowercased before validation, and the lowercased form is what the signer
            // passes to Oid. For example, "SHA256" becomes "sha256".
            var hashAlgorithm = icaFileSigningSection.HashAlgorithm.ToLower();
            if (!IsValidHashAlgorithmName(hashAlgorithm))
            {
                /// Throw a configuration error and Log to ETW
                IcaFileSigningLogger.LogHashAlgorithmIsInvalidError(hashAlgorithm);
                tracer.WriteError(IcaFileSigningLocaliser.HashAlgorithmIsInvalid(hashAlgorithm));
                throw new ConfigurationErrorsException(IcaFileSigningLocaliser.HashAlgorithmIsInvalid(hashAlgorithm));
            }

            X509Certificate2 certificate;
            // The return value of TryGetValue is ignored. Only a null certificate counts as an
            // unknown identifier.
            this.certificateManager.TryGetValue(icaFileSigningSection.CertificateId, out certificate);
            if (certificate == null)
            {
                /// Throw a configuration error and Log to ETW
                IcaFileSigningLogger.LogCertificateIdIsInvalidError(icaFileSigningSection.CertificateId);
                tracer.WriteError(IcaFileSigningLocaliser.CertificateIdIsInvalid(icaFileSigningSection.CertificateId));
                throw new ConfigurationErrorsException(IcaFileSigningLocaliser.CertificateIdIsInvalid(icaFileSigningSection.CertificateId));
            }

            // This throws on any failed rule, so a signer is built only from a certificate that
            // passes every check.
            ValidateCertificateForSigning(icaFileSigningSection.CertificateId, certificate);

            return new IcaFileSigner(certificate, hashAlgorithm);
        }

        /// <summary>
        /// Both tests are needed: the name must create a hash algorithm and must map to an OID,
        /// because the signer builds an Oid from it. An exception from Create counts as invalid.
        /// </summary>
        private static bool IsValidHashAlgorithmName(string hashAlgorithmName)
        {
            HashAlgorithm hashAlgorithm = null;
            try
            {
                hashAlgorithm = HashAlgorithm.Create(hashAlgorithmName);
            }
            catch (Exception)
            {
            }

            return (hashAlgorithm != null && CryptoConfig.MapNameToOID(hashAlgorithmName) != null);
        }

        /// <summary>
        /// Rules are checked in order: private key, then validity window, then key usage. The first
        /// failure throws ConfigurationErrorsException and nothing after it runs.
        /// </summary>
        private static void ValidateCertificateForSigning(string certificateId, X509Certificate2 certificate)
        {
            /// the certificate must have private key for singing
            if (!certificate.HasPrivateKey)
            {
                /// Throw a configuration error and Log to ETW
                IcaFileSigningLogger.LogNoPrivateKeyFoundForCertificateError(certificateId);
                tracer.WriteError(IcaFileSigningLocaliser.NoPrivateKeyFoundForCertificate(certificateId));
                throw new ConfigurationErrorsException(IcaFileSigningLocaliser.NoPrivateKeyFoundForCertificate(certificateId));
            }

            /// the certificate must not be expired
            if ((SystemTime.Now <= certificate.NotBefore.ToUniversalTime()) || (certificate.NotAfter.ToUniversalTime() <= SystemTime.Now))
            {
                /// Throw a configuration error and Log to ETW
                IcaFileSigningLogger.LogCertificateIsExpiredError(certificateId);
                // Reached when now is at or before NotBefore, or at or after NotAfter, so both
                // bounds are exclusive. A certificate that is not yet valid also gets the
                // "expired" message.
                tracer.WriteError(IcaFileSigningLocaliser.CertificateIsExpired(certificateId));
                throw new ConfigurationErrorsException(IcaFileSigningLocaliser.CertificateIsExpired(certificateId));
            }

            /// the certificate must have the correct key usage and enhanced key usage (if either is specified) for signing
            var keyUsageExtensionPresent = false;
            // Each flag starts false and the loop only ever sets flags to true.
            var digitalSignatureExtensionPresent = false;
            var enhancedKeyUsagesExtensionPresent = false;
            var codeSigningEnhancedKeyUsageFound = false;
            var serverAuthenticationEnhancedKeyUsageFound = false;

            foreach (var extension in certificate.Extensions)
            {
                if (extension.Oid.FriendlyName == "Key Usage")
                {
                    // A Key Usage extension counts as present even without DigitalSignature. That
                    // combination is rejected below.
                    keyUsageExtensionPresent = true;
                    var keyUsage = (X509KeyUsageExtension)extension;
                    if ((keyUsage.KeyUsages & X509KeyUsageFlags.DigitalSignature) != 0)
                    {
                        digitalSignatureExtensionPresent = true;
                    }
                }

                if (extension.Oid.FriendlyName == "Enhanced Key Usage")
                {
                    // Only the code signing and server authentication OIDs are recorded. An EKU
                    // list holding neither fails below.
                    enhancedKeyUsagesExtensionPresent = true;
                    var enhancedKeyUsages = (X509EnhancedKeyUsageExtension)extension;
                    var oidCollection = enhancedKeyUsages.EnhancedKeyUsages;
                    foreach (Oid oid in oidCollection)
                    {
                        if (oid.Value == CodeSigningOid)
                        {
                            codeSigningEnhancedKeyUsageFound = true;
                        }
                        else if (oid.Value == ServerAuthenticationOid)
                        {
                            serverAuthenticationEnhancedKeyUsageFound = true;
                        }
                    }
                }
            }

            /// OK case: No key usage nor enhanced key usage are specified in the certificate
            if (!keyUsageExtensionPresent && !enhancedKeyUsagesExtensionPresent)
            {
                return;
            }

            /// OK case: digitalSignature key usage is specified and no enhanced key usage is specified in the certificate
            if (keyUsageExtensionPresent && !enhancedKeyUsagesExtensionPresent && digitalSignatureExtensionPresent)
            {
                return;
            }

            /// OK case: digitalSignature key usage, and either codesigning or serverAuthentication enhanced key usages are specified in the certificate
            if (keyUsageExtensionPresent && enhancedKeyUsagesExtensionPresent && digitalSignatureExtensionPresent && (codeSigningEnhancedKeyUsageFound || serverAuthenticationEnhancedKeyUsageFound))
            {
                return;
            }

            /// Throw a configuration error and Log to ETW
            IcaFileSigningLogger.LogCertificateCannotBeUsedForSigningError(certificateId);
            // Examples that reach this point: Enhanced Key Usage without any Key Usage extension,
            // even with code signing; or Key Usage without DigitalSignature.
            tracer.WriteError(IcaFileSigningLocaliser.CertificateCannotBeUsedForSigning(certificateId));
            throw new ConfigurationErrorsException(IcaFileSigningLocaliser.CertificateCannotBeUsedForSigning(certificateId));
        }
    }
}
