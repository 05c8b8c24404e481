namespace Obrotro.DeliveryServices.Security.Tokens.Jwt.Jwt
{
    using System.IdentityModel.Tokens;
    using System.Linq;

    public static partial class JwtExtensions
    {
        /// <summary>
        /// The trusted issuer's verify certificate that the header names by its JWT thumbprint (kid, else x5t), as a
        /// token to check the signature with; null when the header names none of them.
        /// </summary>
        private static SecurityToken IdentifySigningToken(JwtHeader header, Interfaces.ITrustedIssuer trustedIssuer)
        {
            var thumbprint = header?.KeyId ?? header?.CertificateThumbprint;
            var certificate = (trustedIssuer.VerifyCertificates ?? Enumerable.Empty<System.Security.Cryptography.X509Certificates.X509Certificate2>())
                .Concat(new[] { trustedIssuer.VerifyCertificate })
                .FirstOrDefault(c => c != null && thumbprint != null && c.ToJwtThumbprint() == thumbprint);
            return certificate == null ? null : new X509SecurityToken(certificate);
        }
    }
}
