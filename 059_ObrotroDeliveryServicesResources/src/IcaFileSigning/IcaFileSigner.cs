using System;
using System.Security.Cryptography.Pkcs;
using System.Text;
using System.Security.Cryptography.X509Certificates;

namespace Obrotro.DeliveryServices.ResourcesCommon.Models.IcaFileSigning
{
    /// <summary>
    /// This class signs ICA file.
    /// </summary>
    public class IcaFileSigner : IIcaFileSigner
    {
        private readonly X509Certificate2 certificate;

        private readonly string hashAlgorithm;

        /// <summary>
        /// Initializes a new instance of the <see cref="IcaFileSigner"/> class.
        /// </summary>
        /// <param name="certificate">The certificate.</param>
        /// <param name="hashAlgorithm">The hash algorithm.</param>
        public IcaFileSigner(X509Certificate2 certificate, string hashAlgorithm)
        {
            this.certificate = certificate;
            this.hashAlgorithm = hashAlgorithm;
        }

        /// <summary>
        /// Signs the specified ICA file.
        /// </summary>
        /// <param name="icaFile">The ICA file to be signed.</param>
        /// <returns>The content of the signed ICA file.</returns>
        public string Sign(string icaFile)
        {
            try
            {
                // The signature covers the UTF-16 bytes of the text, so a verifier must hash the
                // same encoding.
                var content = Encoding.Unicode.GetBytes(icaFile);
                var contentInfo = new ContentInfo(content);
                // Detached means the CMS blob holds only the signature, so the file text stays
                // readable ahead of it.
                var signedCms = new SignedCms(contentInfo, detached: true);
                var cmsSigner = new CmsSigner(this.certificate);
                cmsSigner.DigestAlgorithm = new System.Security.Cryptography.Oid(this.hashAlgorithm);
                signedCms.ComputeSignature(cmsSigner);
                var encodedBytes = signedCms.Encode();
                var base64EncodedSignedCms = Convert.ToBase64String(encodedBytes);

                // A [DigitalSignature] section with CRLF line breaks is appended after the
                // original text.
                return string.Format("{0}\r\n[DigitalSignature]\r\nsignature={1}", icaFile, base64EncodedSignedCms);
            }
            catch (Exception e)
            {
                IcaFileSigningLogger.LogIcaFileHasNotBeenSigned();
                IcaFileSigningTraceHelper.Tracer.WriteWarning("{0}. Exception info: {1}", IcaFileSigningLocaliser.IcaFileHasNotBeenSigned(), e);
            }

            // Every exception is logged and the unsigned input is returned, so signing errors
            // never reach the caller.
            return icaFile;
        }
    }
}
