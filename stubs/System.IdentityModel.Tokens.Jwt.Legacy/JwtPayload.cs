// Stand-in for the token-writing types of System.IdentityModel.Tokens.Jwt 4.x (header, payload, X.509 key), which no
// registry serves; JSON and the modern token they make are handed on to the served System.IdentityModel.Tokens.Jwt.
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography.X509Certificates;
using Modern = Microsoft.IdentityModel.Tokens;
using ModernJwt = System.IdentityModel.Tokens.Jwt;

namespace System.IdentityModel.Tokens
{
    /// <summary>A key over an X.509 certificate.</summary>
    public class X509SecurityKey : X509AsymmetricSecurityKey
    {
        public X509SecurityKey(X509Certificate2 certificate) : base(certificate)
        {
            Certificate = certificate;
        }

        public X509Certificate2 Certificate { get; }
    }

    /// <summary>A key identifier under a name, such as a certificate thumbprint under "kid" or "x5t".</summary>
    public class NamedKeySecurityKeyIdentifierClause : SecurityKeyIdentifierClause
    {
        public NamedKeySecurityKeyIdentifierClause(string name, string keyIdentifier) : base(name)
        {
            Name = name;
            KeyIdentifier = keyIdentifier;
        }

        public string Name { get; }

        public string KeyIdentifier { get; }
    }

    /// <summary>A JWT header: the signature algorithm, "typ" and each named key identifier clause (kid, x5t).</summary>
    public class JwtHeader : Dictionary<string, object>
    {
        public JwtHeader(SigningCredentials signingCredentials)
        {
            SigningCredentials = signingCredentials;
            this["alg"] = signingCredentials.SignatureAlgorithm == Modern.SecurityAlgorithms.RsaSha256Signature
                ? Modern.SecurityAlgorithms.RsaSha256 : signingCredentials.SignatureAlgorithm;
            this["typ"] = "JWT";
            foreach (var clause in (IEnumerable<SecurityKeyIdentifierClause>)signingCredentials.SigningKeyIdentifier
                ?? Enumerable.Empty<SecurityKeyIdentifierClause>())
            {
                if (clause is NamedKeySecurityKeyIdentifierClause named)
                {
                    this[named.Name] = named.KeyIdentifier;
                }
            }
        }

        public SigningCredentials SigningCredentials { get; }

        public virtual string SerializeToJson() => ToModern().SerializeToJson();

        internal ModernJwt.JwtHeader ToModern()
        {
            var header = new ModernJwt.JwtHeader();
            header.Clear();
            foreach (var entry in this)
            {
                header[entry.Key] = entry.Value;
            }

            return header;
        }
    }

    /// <summary>A JWT payload: issuer, audience, claims and the not-before and expiry times (seconds since 1970).</summary>
    public class JwtPayload : Dictionary<string, object>
    {
        public JwtPayload(string issuer, string audience, IEnumerable<Claim> claims, DateTime notBefore, DateTime expires)
        {
            if (issuer != null)
            {
                this["iss"] = issuer;
            }

            if (audience != null)
            {
                this["aud"] = audience;
            }

            AddClaims(claims);
            this["nbf"] = Modern.EpochTime.GetIntDate(notBefore.ToUniversalTime());
            this["exp"] = Modern.EpochTime.GetIntDate(expires.ToUniversalTime());
        }

        /// <summary>Adds each claim's value under its type; a type seen twice holds a list of its values.</summary>
        public void AddClaims(IEnumerable<Claim> claims)
        {
            foreach (var claim in claims ?? Enumerable.Empty<Claim>())
            {
                if (!TryGetValue(claim.Type, out var existing))
                {
                    this[claim.Type] = claim.Value;
                }
                else if (existing is List<object> values)
                {
                    values.Add(claim.Value);
                }
                else
                {
                    this[claim.Type] = new List<object> { existing, claim.Value };
                }
            }
        }

        public virtual string SerializeToJson() => ToModern().SerializeToJson();

        internal ModernJwt.JwtPayload ToModern()
        {
            var payload = new ModernJwt.JwtPayload();
            foreach (var entry in this)
            {
                payload[entry.Key] = entry.Value;
            }

            return payload;
        }
    }
}
