/*
 * Checks that a set of SmartAccess header values is recent and was signed by a given certificate.
 * The public VerifyData first rejects timestamps older than the allowed window. It then rebuilds
 * the signing string from the farm, conditions and raw timestamp, prefixes it with its byte
 * length, and verifies an RSA SHA-256 signature with the certificate's public key. Either failure
 * is logged and raised as InvalidSignatureException; success returns nothing.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Security.Cryptography.Signature.Exceptions;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources
{
    public class AccessConditionsSigningVerifier : IAccessConditionsSigningVerifier
    {
        private static readonly Tracer tracer = TraceHelper.Tracer;

        public void VerifyData(
            string headerFarmName,
            string[] headerConditions,
            string headerTimeStamp,
            string headerSignedData,
            X509Certificate2 verifyingCertificate,
            int requestValiditySeconds,
            DateTimeOffset timestamp)
        {
            // The signature is decoded before the timestamp check, so a value that is not valid
            // Base64 throws FormatException even when the request has expired.
            byte[] signedDataBytes = Convert.FromBase64String(headerSignedData);

            // Example: with requestValiditySeconds 300 the earliest accepted time is five minutes
            // before now, and a timestamp earlier than that is rejected.
            DateTime earliestValidTime = DateTime.UtcNow.Subtract(new TimeSpan(0, 0, requestValiditySeconds));

            if (timestamp.DateTime < earliestValidTime)
            {
                tracer.WriteError("AccessConditionsSigningVerifier: Expired timestamp header in Http request '{0}'.", headerTimeStamp);
                throw new InvalidSignatureException(string.Format(Properties.Resources.ExpiredSmartAccessConditionsHeaderTimestamp, timestamp, requestValiditySeconds));
            }

            // Uses the header strings as received, not their Base64-decoded forms, because those
            // raw values are what the signature covers.
            string dataToVerify = GenerateSmartAccessDataForVerify(headerFarmName, headerConditions, headerTimeStamp);
            if (tracer.TraceVerbose)
            {
                tracer.WriteVerbose("AccessConditionsSigningVerifier: Generated verification signing string: '{0}'.", dataToVerify);
            }

            // A false result, not an exception, signals a signature that does not match the
            // rebuilt data.
            bool signatureVerified = VerifyData(dataToVerify, signedDataBytes, verifyingCertificate);

            if (signatureVerified == false)
            {
                tracer.WriteError("AccessConditionsSigningVerifier: Verification of AccessConditions header failed using the certificate '{0}' .", verifyingCertificate.Thumbprint);
                throw new InvalidSignatureException(string.Format(Properties.Resources.SmartAccessConditionsHeaderCannotBeVerified, verifyingCertificate.Thumbprint));
            }
        }

        /// <summary>
        /// The signed payload is the 4-byte length of the UTF-8 string followed by the string
        /// bytes. BitConverter uses machine byte order, so on little-endian hardware a 40-byte
        /// string gets the prefix 28 00 00 00.
        /// </summary>
        private static bool VerifyData(string stringToVerify, byte[] signedData, X509Certificate2 certificate)
        {
            byte[] dataToVerifyAsBytes = Encoding.UTF8.GetBytes(stringToVerify);
            byte[] dataToVerifyLength = BitConverter.GetBytes(dataToVerifyAsBytes.Length);

            byte[] dataToVerify = ConcatenateByteArrays(dataToVerifyLength, dataToVerifyAsBytes);

            bool success = false;

            // Works on a new X509Certificate2 built from the caller's certificate. The cast below
            // throws InvalidCastException when the public key is not an RSACryptoServiceProvider.
            X509Certificate2 cert = new X509Certificate2(certificate);

            using (RSACryptoServiceProvider publicKey = (RSACryptoServiceProvider)cert.PublicKey.Key)
            using (SHA256CryptoServiceProvider sha = new SHA256CryptoServiceProvider())
            {
                success = publicKey.VerifyData(dataToVerify, sha, signedData);
            }

            return success;
        }

        /// <summary>
        /// Builds one array sized for both inputs, with the length prefix at offset 0 and the
        /// string bytes directly after it.
        /// </summary>
        private static byte[] ConcatenateByteArrays(byte[] dataToVerifyLength, byte[] dataToVerifyAsBytes)
        {
            byte[] result = new byte[dataToVerifyLength.Length + dataToVerifyAsBytes.Length];
            dataToVerifyLength.CopyTo(result, 0);
            dataToVerifyAsBytes.CopyTo(result, dataToVerifyLength.Length);
            return result;
        }

        /// <summary>
        /// For conditions a and b this gives SmartAccess|UTF-8|&lt;timestamp&gt;|&lt;farm&gt;|a,b.
        /// A null farm formats as an empty field, and an empty conditions array leaves the last
        /// field empty.
        /// </summary>
        private static string GenerateSmartAccessDataForVerify(string farm, string[] conditions, string timestamp)
        {
            /* This function has to create the exact signing string that
             * the XMS has used. The conditions will be in the same format
             * that was received in the http headers.
             */
            string dataForSigning = "SmartAccess|UTF-8|{0}|{1}|{2}";
            return string.Format(dataForSigning, timestamp, farm, string.Join(",", conditions));
        }
    }
}
