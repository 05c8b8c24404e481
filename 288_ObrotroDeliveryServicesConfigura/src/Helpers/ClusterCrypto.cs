/*
 * Protects replication messages exchanged between cluster members with CMS (PKCS #7). Outgoing
 * bytes are signed with the local member's certificate and then enveloped for the remote member's
 * certificate. Incoming bytes are decrypted with the local certificate and then checked against
 * the remote member's certificate. Both public methods find certificates the same way: the
 * configuration reader maps a hostname to a thumbprint, and the certificate store maps that
 * thumbprint to a certificate. The local thumbprint is resolved once in the constructor and kept
 * in a static field, and a failure at any step is traced and rethrown unchanged.
 */
namespace Obrotro.DeliveryServices.ConfigurationReplication.Helpers
{
    using System;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Security.Cryptography.Pkcs;
    using System.Security.Cryptography.X509Certificates;
    using Obrotro.DeliveryServices.ConfigurationReplication.Exceptions;
    using Obrotro.DeliveryServices.ConfigurationReplication.Properties;
    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.ConfigurationReplication.PowerShell;
    using Obrotro.DeliveryServices.Framework.Utilities;
    using Obrotro.DeliveryServices.Security.Certificates.Interfaces;
    using Obrotro.DeliveryServices.ConfigurationReplication.Configuration.Interfaces;

    /// <summary>
    /// Crypto class using X509 certificates, providing encrypt and sign messages
    /// and decrypt and verify messages between two cluster members.
    /// </summary>
    public class ClusterCrypto
    {
        #region Static Fields

        private static readonly Tracer Tracer = ConfigurationReplicationTracer.Tracer;
        /// <summary>
        /// Shared by all instances of the class; every construction overwrites it with the
        /// thumbprint configured for the local host, and both public methods read it to find the
        /// local certificate.
        /// </summary>
        private static string serverCertificateThumbprint = string.Empty;

        #endregion Static Fields

        #region Fields

        private readonly ICertificateStore certificateStore;
        private readonly IConfigurationReaderBL configurationReader;

        #endregion Fields

        #region Constructors and Destructors

        /// <summary>
        /// Both dependencies are required, and the local thumbprint lookup runs at once, so
        /// construction fails with ClusterMemberThumbprintNotFound when the configuration has no
        /// thumbprint for the local hostname.
        /// </summary>
        public ClusterCrypto(IConfigurationReaderBL configReader, ICertificateStore certStore)
        {
            if (configReader == null)
            {
                throw new ArgumentException("configReader");
            }

            if (certStore == null)
            {
                throw new ArgumentException("certStore");
            }

            this.certificateStore = certStore;
            this.configurationReader = configReader;

            // my certificate
            serverCertificateThumbprint = this.GetThumbprint(ServerInfo.LocalServer.Hostname);
        }

        #endregion Constructors and Destructors

        #region Public Methods and Operators

        /// <summary>
        /// Builds the bytes sent to a remote member by signing first and encrypting second, which
        /// puts the signature inside the envelope, so DecryptAndVerify must undo the steps in
        /// reverse order. Here the hostname names the recipient, whose certificate serves only as a
        /// public key. The local certificate must hold a private key for signing. An empty message
        /// is accepted; only a null one is rejected.
        /// </summary>
        public byte[] EncryptAndSign(string hostname, byte[] message)
        {
            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("ClusterCrypto::EncryptAndSign for remote host {0}", hostname);
            }

            // check params
            if (string.IsNullOrEmpty(hostname))
            {
                throw new ArgumentException("hostname");
            }

            if (message == null)
            {
                throw new ArgumentException("message");
            }

            byte[] encryptSignedMessage;

            // Thumbprints and certificates are looked up again on every call, so changes in the
            // configuration or store take effect without a new instance; the local thumbprint,
            // however, stays as resolved at construction.
            try
            {
                // get the remote server thumbprint
                var remoteServerThumbrint = this.GetThumbprint(hostname);

                // from my thumbprint, get my certificate
                var myCertificate = this.GetCertificate(serverCertificateThumbprint);

                // from the thumbprint, get the certificate issued to the remote server
                var remoteServerCertificate = this.GetCertificate(remoteServerThumbrint);

                // sign the message with my certificate
                var signedMessage = SignMsg(message, myCertificate);

                // encrypt the signed message using the recipient certificate
                encryptSignedMessage = EncryptMsg(signedMessage, remoteServerCertificate);
            }
            catch (Exception ex)
            {
                Tracer.WriteError(
                    "ClusterCrypto::EncryptAndSign Exception occurred processing message for the remote server {0}. {1}",
                    hostname,
                    ex);
                throw;
            }

            return encryptSignedMessage;
        }

        /// <summary>
        /// Reverses EncryptAndSign. Here the hostname names the sender: the local certificate's
        /// private key opens the envelope, and the sender's certificate checks the signature. The
        /// caller gets back the payload that the sender originally signed.
        /// </summary>
        public byte[] DecryptAndVerify(string hostname, byte[] message)
        {
            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("ClusterCrypto::DecryptAndVerify for remote host {0}", hostname);
            }

            // check params
            if (string.IsNullOrEmpty(hostname))
            {
                throw new ArgumentException("hostname");
            }

            if (message == null)
            {
                throw new ArgumentException("message");
            }

            byte[] decryptVerifiedMessage;

            try
            {
                // get the remote server thumbprint
                var remoteServerThumbrint = this.GetThumbprint(hostname);

                // from my thumbprint, get my certificate
                var myCertificate = this.GetCertificate(serverCertificateThumbprint);

                // from the thumbprint, get the certificate issued to the remote server
                var remoteServerCertificate = this.GetCertificate(remoteServerThumbrint);

                // decrypt the message using my certificate
                var decryptedMessage = DecryptMsg(message, myCertificate);

                // verify the decrypted message with the remote server certificate
                VerifyMsg(decryptedMessage, remoteServerCertificate, out decryptVerifiedMessage);
            }
            catch (Exception ex)
            {
                Tracer.WriteError(
                    "ClusterCrypto::DecryptAndVerify Exception occurred processing the incoming message from {0}. {1}",
                    hostname,
                    ex);
                throw;
            }

            return decryptVerifiedMessage;
        }

        #endregion Public Methods and Operators

        #region Methods

        /// <summary>
        /// Wraps the bytes in an EnvelopedCms for a single recipient, who is identified inside the
        /// envelope by issuer and serial number. To decrypt, the other side needs the certificate
        /// with that issuer and serial number, together with its private key. Returns the DER
        /// encoding.
        /// </summary>
        private static byte[] EncryptMsg(byte[] msg, X509Certificate2 recipientCert)
        {
            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose(
                    "ClusterCrypto::EncryptMsg encrypting message with certificate {0}",
                    recipientCert.Thumbprint);
            }

            var contentInfo = new ContentInfo(msg);
            var envelopedCms = new EnvelopedCms(contentInfo);

            var recipient = new CmsRecipient(SubjectIdentifierType.IssuerAndSerialNumber, recipientCert);

            envelopedCms.Encrypt(recipient);

            return envelopedCms.Encode();
        }

        /// <summary>
        /// The SignedCms is built without the detached flag, so the content travels inside the
        /// signed structure, and VerifyMsg reads the payload back out of ContentInfo.
        /// ComputeSignature needs the private key of the signer certificate.
        /// </summary>
        private static byte[] SignMsg(byte[] msg, X509Certificate2 signersCertificate)
        {
            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose(
                    "ClusterCrypto::SignMsg signing message with certificate {0}",
                    signersCertificate.Thumbprint);
            }

            var contentInfo = new ContentInfo(msg);
            var signedCms = new SignedCms(contentInfo);
            var signer = new CmsSigner(signersCertificate);

            signedCms.ComputeSignature(signer);

            return signedCms.Encode();
        }

        private static void VerifyMsg(
            byte[] encodedSignedCms,
            X509Certificate2 signersCertificate,
            out byte[] origMsg)
        {
            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose(
                    "ClusterCrypto::VerifyMsg verifying message with certificate {0}",
                    signersCertificate.Thumbprint);
            }

            // With verifySignatureOnly set to true, CheckSignature checks the signature values
            // against the supplied certificate but does not build or validate a certificate chain.
            // It throws CryptographicException on a mismatch.
            var signedCms = new SignedCms();
            signedCms.Decode(encodedSignedCms);
            signedCms.CheckSignature(new X509Certificate2Collection { signersCertificate }, true);

            // Beyond the signature check, every signer must carry a certificate whose thumbprint
            // matches the expected one, compared ignoring case. A message with zero signers is
            // rejected, and so is one where any signer has no certificate or a different one. For
            // example, a message with two signers, one matching and one not, is rejected.
            if (signedCms.SignerInfos.Count == 0
                || signedCms.SignerInfos.Cast<SignerInfo>().Any(
                    s => s.Certificate == null
                         || !string.Equals(
                             s.Certificate.Thumbprint,
                             signersCertificate.Thumbprint,
                             StringComparison.OrdinalIgnoreCase)))
            {
                throw new CryptographicException("The message is not signed by the expected cluster member certificate.");
            }

            // The payload that SignMsg embedded is handed back through the out parameter.
            origMsg = signedCms.ContentInfo.Content;
        }

        private static byte[] DecryptMsg(byte[] encodedEnvelopedCms, X509Certificate2 localCertificate)
        {
            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose(
                    "ClusterCrypto::DecryptMsg decrypting message with certificate {0}",
                    localCertificate.Thumbprint);
            }

            // Decrypt looks in the supplied collection for the certificate named as recipient in
            // the envelope and needs its private key. The collection holds only the local
            // certificate, so a message enveloped for any other certificate fails to decrypt.
            var envelopedCms = new EnvelopedCms();
            envelopedCms.Decode(encodedEnvelopedCms);

            envelopedCms.Decrypt(new X509Certificate2Collection { localCertificate });

            return envelopedCms.Encode();
        }

        /// <summary>
        ///     Get the cluster member certificate thumbprint for the given hostname (don't bother with hostname alias)
        /// </summary>
        private string GetThumbprint(string hostname)
        {
            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("ClusterCrypto::GetThumbprint for remote host {0}", hostname);
            }

            string thumbprint;
            try
            {
                thumbprint = this.configurationReader.GetClusterMemberCertificateThumbprint(hostname);
                // A null or empty configured value is treated like a missing entry and becomes
                // ClusterMemberThumbprintNotFound; the catch below traces and rethrows it, as it
                // does any exception from the reader.
                if (string.IsNullOrEmpty(thumbprint))
                {
                    throw new ClusterMemberThumbprintNotFound(
                        hostname,
                        Resources.ClusterCrypto_ThumbprintNotFoundError);
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteError(
                    "ClusterCrypto::GetThumbprint Exception occurred getting thumbprint. {0}",
                    ex);
                throw;
            }

            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose(
                    "ClusterCrypto::GetThumbprint found thumbprint {0} for remote host {1}",
                    thumbprint,
                    hostname);
            }

            return thumbprint;
        }

        /// <summary>
        ///     Get the certificate for the given thumbprint from the certificate store
        /// </summary>
        private X509Certificate2 GetCertificate(string thumbprint)
        {
            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("ClusterCrypto::GetCertificate with thumbprint {0}", thumbprint);
            }

            X509Certificate2 certificate;
            try
            {
                var certificates = this.certificateStore.GetCertificate(thumbprint);
                certificate = certificates.FirstOrDefault();
                // Only the first certificate the store returns for the thumbprint is used; an
                // empty result becomes ClusterMemberCertificateNotFound, which the catch below
                // traces and rethrows.
                if (certificate == null)
                {
                    throw new ClusterMemberCertificateNotFound(
                        thumbprint,
                        Resources.ClusterCrypto_CertificateNotFoundError);
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteError("ClusterCrypto::GetCertificate Exception getting certificate. {0}", ex);
                throw;
            }

            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose(
                    "ClusterCrypto::GetCertificate found certificate {0} for remote host with thumbprint {1}",
                    certificate.SubjectName.Name,
                    thumbprint);
            }

            return certificate;
        }

        #endregion Methods
    }
}
