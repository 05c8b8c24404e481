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
    }

    /// <summary>Validates a signed JWT with the served handler.</summary>
    public class JwtSecurityTokenHandler
    {
        public ClaimsPrincipal ValidateToken(string securityToken, TokenValidationParameters validationParameters,
            out SecurityToken validatedToken)
        {
            var keys = (validationParameters.IssuerSigningTokens ?? Enumerable.Empty<SecurityToken>())
                .OfType<X509SecurityToken>()
                .Select(token => (Modern.SecurityKey)new Modern.X509SecurityKey(token.Certificate))
                .ToList();
            Modern.SecurityToken token2;
            var principal = new ModernJwt.JwtSecurityTokenHandler().ValidateToken(securityToken,
                new Modern.TokenValidationParameters
                {
                    ValidIssuer = validationParameters.ValidIssuer,
                    ValidAudience = validationParameters.ValidAudience,
                    IssuerSigningKeys = keys
                }, out token2);
            validatedToken = new JwtSecurityToken((ModernJwt.JwtSecurityToken)token2);
            return principal;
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

        public override string Id => inner.Id;

        public override ReadOnlyCollection<SecurityKey> SecurityKeys => new ReadOnlyCollection<SecurityKey>(new List<SecurityKey>());

        public override DateTime ValidFrom => inner.ValidFrom;

        public override DateTime ValidTo => inner.ValidTo;
    }
}
