using System.Collections.Generic;
using System.Security.Claims;
using System.Security.Cryptography.X509Certificates;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Interfaces;
using JwtSecurityTokenHandler = System.IdentityModel.Tokens.JwtSecurityTokenHandler;
using SecurityToken = System.IdentityModel.Tokens.SecurityToken;
using TokenValidationParameters = System.IdentityModel.Tokens.TokenValidationParameters;
using X509SecurityToken = System.IdentityModel.Tokens.X509SecurityToken;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc
{
    /// <summary>
    /// Checks an identity token and returns its claims.
    /// </summary>
    public class AthenaTokenValidator : IAthenaTokenValidator
    {
        #region IAthenaTokenValidator
        /// <summary>
        /// Validates the the given bearer token as a JWT token
        /// </summary>
        /// <param name="token">JWT token to validate</param>
        /// <param name="issuer">Issuer need to be the Obrotro Authorization Server</param>
        /// <param name="audience">Audience need to be the relying party.</param>
        /// <param name="trustedSigner">Signing certificate that is to be used to validate the identity token signature.</param>
        /// <returns>ClaimsPrincipal containing claims from the identity token.</returns>
        public ClaimsPrincipal Validate(string token, string issuer, string audience, X509Certificate2 trustedSigner)
        {
            // ValidateToken throws if the signature, issuer, audience or, by the handler's
            // defaults, lifetime fails. It never returns null for a token that fails.
            var tokenHandler = new JwtSecurityTokenHandler();
            SecurityToken validToken;

            //validate the supplied signature with the trusted signer signature
            var validatedToken = tokenHandler.ValidateToken(token, new TokenValidationParameters()
            {
                ValidIssuer = issuer,
                ValidAudience = audience,
                IssuerSigningTokens = new List<SecurityToken>(
                    new SecurityToken[]{
                          new X509SecurityToken(trustedSigner) }),
            }, 
            out validToken);

            return validatedToken;
        }
        #endregion
    }
}
