// Stands in for the undelivered Obrotro.TrustFabric.ClientSDK assembly: the policy under which
// the SSL SDK's CertificateVerification builds and checks a certificate chain.
namespace Obrotro.TrustFabric.ClientSDK
{
    using System.Collections.Generic;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;

    /// <summary>How far revocation is checked.</summary>
    public enum RevocationPolicy
    {
        None = 0,
        FullCheck,
        MustCheck,
        NoNetworkAccess
    }

    /// <summary>A purpose a certificate is expected to serve, named by its extended key usage OID.</summary>
    public sealed class CertificateRole
    {
        public static readonly CertificateRole ServerAuthentication = new CertificateRole("1.3.6.1.5.5.7.3.1");
        public static readonly CertificateRole ClientAuthentication = new CertificateRole("1.3.6.1.5.5.7.3.2");
        public static readonly CertificateRole CertificateAuthority = new CertificateRole("1.3.6.1.5.5.7.3.27");
        public static readonly CertificateRole RegistrationAuthority = new CertificateRole("1.3.6.1.5.5.7.3.28");

        public CertificateRole(string oid)
        {
            ObjectId = new Oid(oid);
        }

        public Oid ObjectId { get; }

        public override bool Equals(object obj)
        {
            return obj is CertificateRole other && other.ObjectId.Value == ObjectId.Value;
        }

        public override int GetHashCode()
        {
            return ObjectId.Value.GetHashCode();
        }
    }

    /// <summary>The certificates and CRL cache of a trust area.</summary>
    public sealed class TrustAreaCertStore
    {
        public X509Certificate2Collection IntermediateCertificates { get; set; } = new X509Certificate2Collection();
        public X509Certificate2Collection TrustedRootCertificates { get; set; } = new X509Certificate2Collection();
        public X509Store CrlStore { get; set; }
    }

    /// <summary>A named set of trusted roots and intermediates.</summary>
    public sealed class TrustArea
    {
        private readonly TrustAreaCertStore store;

        public TrustArea(TrustAreaCertStore store)
        {
            this.store = store;
        }

        public TrustAreaCertStore GetCertStore()
        {
            return store;
        }
    }

    public class CertificateChainPolicy
    {
        public RevocationPolicy RevocationCheckPolicy { get; set; }
        public IList<CertificateRole> CertificatePurpose { get; } = new List<CertificateRole>();
        public TrustArea ExpectedTrustArea { get; set; }
        public X509Certificate2Collection ExpectedRootCertificates { get; set; }
        public bool UseOperatingSystemCertificates { get; set; }
        public X509Store UpdateCertificatesTrustedStore { get; set; }
        public string ExpectedCommonname { get; set; }
        public X509Certificate2 ExpectedIdentityCertificate { get; set; }
        public bool AllowCertificateDownload { get; set; }
        public bool AllowUpdateCertificates { get; set; }
        public bool CanBeUntrusted { get; set; }
        public bool AllowExpiredCertificates { get; set; }
        /// <summary>Seconds of clock difference tolerated.</summary>
        public int AllowedClockSkew { get; set; }
    }
}
