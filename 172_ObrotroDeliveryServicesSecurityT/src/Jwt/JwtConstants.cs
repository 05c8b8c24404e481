/*
 * Holds the string keys and algorithm identifiers shared by the JWT and JWE code: header parameter
 * names, registered and OpenID Connect claim names, the single supported key-wrap and
 * content-encryption pair, and private claims under a ctx_ prefix.
 */
namespace Obrotro.DeliveryServices.Security.Tokens.Jwt.Jwt
{
    public static class JwtConstants
    {
        // https://tools.ietf.org/html/rfc7516
        public const string KeyIdentifier                       = "kid";
        /// <summary>
        /// kid and x5t match the DataMember names on JweProtectedHeader, which spells them as
        /// literals rather than using these constants.
        /// </summary>
        public const string CertificateThumbprint               = "x5t";

        // https://tools.ietf.org/html/rfc7519

        public const string Issuer                              = "iss";
        public const string Subject                             = "sub";
        public const string Audience                            = "aud";
        public const string Expiry                              = "exp";
        public const string NotBefore                           = "nbf";
        public const string IssuedAtTime                        = "iat";
        public const string AuthTime                            = "auth_time";
        public const string Nonce                               = "nonce";
        public const string AuthenticationContextClassReference = "acr";
        public const string AuthenticationMethodReferences      = "amr";
        public const string AuthorizedParty                     = "azp";
        public const string JwtId                               = "jti";

        // JWE/JWS algorithm for Obrotro applications

        public const string AlgorithmRsaOeap                    = "RSA-OAEP";
        /// <summary>
        /// Jwe.ToJwe writes these two values and VerifyJweProtectedHeader compares them ordinally,
        /// so changing either makes tokens carrying the old value fail verification.
        /// </summary>
        public const string AlgorithmAes256Gcm                  = "A256GCM";

        // As outlined in https://openid.net/specs/openid-connect-core-1_0.html#StandardClaims

        public const string DisplayName                         = "name";

        // Internal JWS/JWT claims for Obrotro applications

        public const string ObrotroAccessToken                   = "ctx_token";
        /// <summary>
        /// These use the same ctx_ prefix as the ctx_iss and ctx_aud header members, so new names
        /// here should not reuse those two.
        /// </summary>
        public const string ObneZoDomain                    = "ctx_auth_domain";
        public const string ObrotroGroups                        = "ctx_groups";
        public const string ObrotroTags                          = "ctx_tags";
        public const string ObrotroServiceUrlId                  = "ctx_srv_url";
        public const string ObrotroRequestTokenTemplate          = "ctx_rtt";
    }
}
