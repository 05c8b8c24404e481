/*
 * Describes one relying party: its id, the certificate used to encipher tokens for it, the signing
 * certificate, the XML signature algorithm, its token lifetime limits and its impersonation level.
 * TokenServiceFactoryBase builds one of these for each configured party, and TokenBase reads
 * MaxTokenLifetime from it to cap a token's expiry.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Cryptography.Signature;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Abstractions;

namespace Obrotro.DeliveryServices.Security.Tokens.Abstractions
{
    public class RelyingPartyBase : IRelyingParty
    {
        /// <summary>
        /// new TimeSpan(1, 0, 0) is one hour and new TimeSpan(1, 0, 0, 0) is one day, so this
        /// overload gives a one-hour default lifetime, a one-day maximum and Impersonation level.
        /// </summary>
        public RelyingPartyBase(string id, X509Certificate2 encipher, X509Certificate2 signing, IXmlSignature xmlSignatureAlgorithm)
            : this(id, encipher, signing, xmlSignatureAlgorithm,  new TimeSpan(1, 0, 0), new TimeSpan(1, 0, 0, 0), ImpersonationLevel.Impersonation)
        {}


        public RelyingPartyBase(string id, X509Certificate2 encipher, X509Certificate2 signing, IXmlSignature xmlSignatureAlgorithm, TimeSpan defaultLifetime, TimeSpan maxLifetime, ImpersonationLevel impersonationLevel)
        {
            Id = id;
            EncipherCertificate = encipher;
            SigningCertificate = signing;
            DefaultTokenLifetime = defaultLifetime;
            MaxTokenLifetime = maxLifetime;
            XmlSignatureAlgorithm = xmlSignatureAlgorithm;
            ImpersonationLevel = impersonationLevel;
        }


        public string Id { get; protected set; }

        public X509Certificate2 EncipherCertificate { get; protected set; }

        public X509Certificate2 SigningCertificate { get; protected set; }

        public IXmlSignature XmlSignatureAlgorithm 
        {
            get; protected set;
        }

        /// <summary>
        /// Unlike the id and certificates, the lifetimes and impersonation level stay publicly
        /// settable. TokenBase reads MaxTokenLifetime only when a token is constructed, so a later
        /// change does not alter tokens that already exist.
        /// </summary>
        public TimeSpan DefaultTokenLifetime { get; set; }

        public TimeSpan MaxTokenLifetime { get; set; }

        public ImpersonationLevel ImpersonationLevel 
        {
            get; set;
        }
    }
}
