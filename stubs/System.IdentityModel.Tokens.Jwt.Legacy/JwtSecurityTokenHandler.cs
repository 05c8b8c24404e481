// Stand-in for the JSON web token handler API of System.IdentityModel.Tokens.Jwt 4.x (namespace System.IdentityModel.Tokens),
// which no registry serves; it hands on to the served System.IdentityModel.Tokens.Jwt package.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security.Claims;
using Modern = Microsoft.IdentityModel.Tokens;
using ModernJwt = System.IdentityModel.Tokens.Jwt;

namespace System.IdentityModel.Tokens
{
    /// <summary>What a token must satisfy: issuer, audience and the issuer's signing tokens (X.509).</summary>
    public class TokenValidationParameters
    {
        public string ValidIssuer { get; set; }

        public string ValidAudience { get; set; }

        public IEnumerable<SecurityToken> IssuerSigningTokens { get; set; }

        public SecurityToken IssuerSigningToken { get; set; }

        public TimeSpan ClockSkew { get; set; } = TimeSpan.FromMinutes(5);
    }

    /// <summary>Writes and validates signed JWTs with the served package.</summary>
    public class JwtSecurityTokenHandler
    {
        public ClaimsPrincipal ValidateToken(string securityToken, TokenValidationParameters validationParameters,
            out SecurityToken validatedToken)
        {
            var keys = (validationParameters.IssuerSigningTokens ?? Enumerable.Empty<SecurityToken>())
                .Concat(new[] { validationParameters.IssuerSigningToken })
                .OfType<X509SecurityToken>()
                .Select(token => (Modern.SecurityKey)new Modern.X509SecurityKey(token.Certificate))
                .ToList();
            Modern.SecurityToken token2;
            ClaimsPrincipal principal;
            try
            {
                principal = new ModernJwt.JwtSecurityTokenHandler().ValidateToken(securityToken,
                    new Modern.TokenValidationParameters
                    {
                        ValidIssuer = validationParameters.ValidIssuer,
                        ValidAudience = validationParameters.ValidAudience,
                        IssuerSigningKeys = keys,
                        ClockSkew = validationParameters.ClockSkew
                    }, out token2);
            }
            catch (Modern.SecurityTokenExpiredException ex)
            {
                throw new SecurityTokenExpiredException(ex.Message, ex);
            }

            validatedToken = new JwtSecurityToken((ModernJwt.JwtSecurityToken)token2);
            return principal;
        }

        /// <summary>The compact form: header.payload.signature, each part base64url, signed with the header's X.509 key.</summary>
        public string WriteToken(SecurityToken token)
        {
            var jwt = (JwtSecurityToken)token;
            var input = Modern.Base64UrlEncoder.Encode(jwt.Header.SerializeToJson()) + "." +
                        Modern.Base64UrlEncoder.Encode(jwt.Payload.SerializeToJson());
            var credentials = jwt.Header.SigningCredentials;
            var key = new Modern.X509SecurityKey(((X509SecurityKey)credentials.SigningKey).Certificate);
            return input + "." + Microsoft.IdentityModel.JsonWebTokens.JwtTokenUtilities.CreateEncodedSignature(input,
                new Modern.SigningCredentials(key, (string)jwt.Header["alg"]));
        }
    }

    /// <summary>A validated JWT.</summary>
    public class JwtSecurityToken : SecurityToken
    {
        private readonly ModernJwt.JwtSecurityToken inner;

        public JwtSecurityToken(ModernJwt.JwtSecurityToken inner)
        {
            this.inner = inner;
        }

        public JwtSecurityToken(JwtHeader header, JwtPayload payload)
            : this(new ModernJwt.JwtSecurityToken(header.ToModern(), payload.ToModern()))
        {
            Header = header;
            Payload = payload;
        }

        public JwtHeader Header { get; }

        public JwtPayload Payload { get; }

        public override string Id => inner.Id;

        public override ReadOnlyCollection<SecurityKey> SecurityKeys => new ReadOnlyCollection<SecurityKey>(new List<SecurityKey>());

        public override DateTime ValidFrom => inner.ValidFrom;

        public override DateTime ValidTo => inner.ValidTo;
    }
}
