using Obrotro.DeliveryServices.Security.Authentication;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Security.Claims
{
    /// <summary>
    /// Contains presets for some of the well known Claims namespaces.
    /// </summary>
    /// <remarks>
    /// Claimtypes are typically case sensitive URIs, SAML attribute claim types are unmodified SAML xsd:anyURI urls (e.g. "urn:mace:dir:attribute-def:mail").
    /// </remarks>
    public static class StandardClaims
    {
        /// <summary>
        /// The AD FS/SAML CLaimType for the User Principal Name UPN.
        /// </summary>
        public const string SamlUpnClaimType = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/upn";

        /// <summary>
        /// The data type of the UPN Claims as originally defined by AD FS.
        /// </summary>
        public const string SamlUpnValueType = "string";

        /// <summary>
        /// Creates a UPN claim from a <see cref="UserInfo"/>.
        /// </summary>
        /// <param name="userInfo">A <see cref="O:UserInfo"/> object with a valid User Principal Name (UPN) string.</param>
        /// <param name="issuer">The issuer of this Claim (e.g. the SAML IdP) </param>
        /// <param name="original">The optional original issuer. If this parameter is NULL, it is set to the value specified in <paramref name="issuer"/>.</param>
        /// <returns>A UPN <see cref="T:Obrotro.DeliveryServices.Security.Claims.Claim"/></returns>
        public static Claim CreateUpnClaim(UserInfo userInfo, string issuer, string original = null)
        {
            // Returns null instead of throwing when there is no user or UPN.
            if (userInfo == null)
            {
                return null;
            }
            string upn = userInfo.UserPrincipalName;
            if (string.IsNullOrEmpty(upn))
            {
                return null;
            }
            // Only null falls back to issuer. An empty original, or an empty issuer, reaches the
            // Claim constructor and throws there.
            if (original == null)
            {
                original = issuer;
            }
            // Each claim gets its own empty dictionary, so claims never share properties.
            return new Claim(subject: null, type: StandardClaims.SamlUpnClaimType, value: upn, valueType: StandardClaims.SamlUpnValueType, issuer: issuer, original: original, props: new Dictionary<string, string>());
        }

        /// <summary>
        /// Creates the UPN claim from a User Principal Name string.
        /// </summary>
        /// <param name="upn">The User Principal Name (UPN) string.</param>
        /// <param name="issuer">The issuer of this Claim (e.g. the SAML IdP) </param>
        /// <param name="original">The optional original issuer. If this parameter is NULL,
        /// it is set to the value specified in <paramref name="issuer"/>.
        /// </param>
        /// <returns>A UPN <see cref="Claim"/></returns>
        public static Claim CreateUpnClaim(string upn, string issuer, string original = null)
        {
            // A string that is not a UPN gives null, matching the other overload.
            if (!UserInfo.IsUPN(upn))
            {
                return null;
            }
            return CreateUpnClaim(userInfo: UserInfo.Parse(upn), issuer: issuer, original: original);
        }
    }
}
