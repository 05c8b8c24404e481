/*
 * Maps a certificate to an XML signing implementation through configuration. The certificate's
 * signature algorithm OID selects an entry in a signatures collection. That entry's class type is
 * instantiated and given the entry's signature URI and digest method. A missing or incomplete
 * entry, or a class that is not an IXmlSignature, yields null, so callers must check the result
 * before using it.
 */
namespace Obrotro.DeliveryServices.Security.Cryptography.Signature
{
    using System;
    using System.Linq;
    using Configuration;
    using System.Security.Cryptography.X509Certificates;


    /// <summary>
    /// Provides extension methods on the signature element collection class.
    /// </summary>
    public static class SignatureElementExtensions
    {
        /// <summary>
        /// Gets the xml signature algorithm object that corresponds to the
        /// signature algorithm oid of the specified certificate.
        /// </summary>
        /// <param name="signaturesCollection">The collection from which to draw results.</param>
        /// <param name="certificate">The cert containing the algorithm.</param>
        /// <returns>Instance of IXmlSignature.</returns>
        public static IXmlSignature GetXmlSignature(this SignaturesCollection signaturesCollection, X509Certificate2 certificate)
        {
            var tracer = Diagnostics.Trace.Tracer;
            if (certificate == null)
            {
                throw new ArgumentNullException("certificate");
            }

            // The OID is the algorithm the certificate itself was signed with. Only the first
            // entry whose Oid string matches exactly is used, so any later duplicates are ignored.
            string signatureOid = certificate.SignatureAlgorithm.Value;
            var signatureDefinition = signaturesCollection.Entries().Where(testElement => testElement.Oid == signatureOid).FirstOrDefault();
            // An entry is usable only if its class type, signature URI and digest method are all
            // non-empty. Otherwise the reason is traced when error tracing is on, and null is
            // returned.
            if (signatureDefinition == null || string.IsNullOrEmpty(signatureDefinition.ClassType) || string.IsNullOrEmpty(signatureDefinition.Algorithm) || string.IsNullOrEmpty(signatureDefinition.DigestMethod))
            {
                if (tracer.TraceError)
                {
                    if (signatureDefinition == null)
                    {
                        tracer.WriteError("GetXmlSignature: No signature description found for signature algorithm: {0}", signatureOid);
                    }
                    else
                    {
                        tracer.WriteError("GetXmlSignature: Invalid signature description found for: {0} Class: {1} Algorithm: {2} Digest: {3}", signatureOid, signatureDefinition.ClassType ?? "<null>", signatureDefinition.Algorithm ?? "<null>", signatureDefinition.DigestMethod ?? "<null>");
                    }
                }
                return null;
            }

            // The as cast turns an object of any other type into null, so a wrong class type
            // reaches the trace below instead of raising a cast exception.
            var resultObj = Obrotro.DeliveryServices.Configuration.Helpers.ObjectFactory.CreateObjectOfType(signatureDefinition.ClassType) as IXmlSignature;
            if (resultObj != null)
            {
                // Both values come from the configuration entry, so one class can serve several
                // OIDs with different signature URIs and digests.
                resultObj.SignatureUri = signatureDefinition.Algorithm;
                resultObj.DigestMethod = signatureDefinition.DigestMethod;
            }
            else if (tracer.TraceError)
            {
                tracer.WriteError("GetXmlSignature: Signature object not created for: {0}", signatureDefinition.ClassType);
            }

            return resultObj;
        }
    }
}
