using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Web;

using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Security.Authentication.Exceptions;
using Obrotro.DeliveryServices.Security.Claims;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory;
using Obrotro.DeliveryServices.Security.Messages;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations
{
    /// <summary>
    /// A claims factory allowing for different sites to be able to add their own
    /// claims based on catalog specialization.
    /// </summary>
    public class StandardClaimsFactory : IClaimsFactory
    {
        /// <summary>
        /// Constructs a standard claims factory.
        /// </summary>
        /// <param name="directoryClaimFactory">The factory to create directory claims from a user</param>
        public StandardClaimsFactory(IDirectoryClaimFactory directoryClaimFactory)
        {
            // May be null. GetDirectoryClaim then returns null, and no directory claim is
            // produced.
            DirectoryClaimFactory = directoryClaimFactory;
        }

        /// <summary>
        /// The factory to create directory claims from a user
        /// </summary>
        public IDirectoryClaimFactory DirectoryClaimFactory
        {
            get;
            private set;
        }

        /// <summary>
        /// Build a list of claims based on the information in the context and the additional supplied claims.
        /// If no claims are supplied, then an empty list should be returned.
        /// </summary>
        /// <param name="httpContext">The http context for the claim generation</param>
        /// <param name="requestToken">The authentication context for the claim generation</param>
        /// <param name="result">The authentication result to include in the claim generation</param>
        /// <param name="issuer">The issuer for the new claims</param>
        /// <param name="originalIssuer">The original issuer of the claims being issued</param>
        /// <param name="additionalClaims">Any additional claims to use</param>
        /// <returns>The list of claims</returns>
        public virtual IEnumerable<Claim> BuildClaims(
            HttpContextBase httpContext, RequestToken requestToken, AuthenticationResult result, string issuer, string originalIssuer, IEnumerable<Claim> additionalClaims)
        {
            if (null == httpContext)
            {
                throw new ArgumentNullException("httpContext");
            }

            if (null == result)
            {
                throw new ArgumentNullException("result");
            }

            // A failed authentication is rejected as out of range rather than producing partial
            // claims.
            if (!result.IsSuccess())
            {
                throw new ArgumentOutOfRangeException("result");
            }

            if (null == result.UserInfo)
            {
                throw new ArgumentOutOfRangeException("result");
            }

            //Check if we're passed a directory claim from a split plugin.
            var claim = null == additionalClaims
                ? null
                : additionalClaims.FirstOrDefault(DirectoryClaim.IsDirectoryClaim);
            
            // A directory claim supplied by the caller wins over building one from the user SID.
            // Either may end up null.
            var directoryClaim = claim ?? GetDirectoryClaim(result.UserInfo, DirectoryClaimFactory, issuer, originalIssuer);

            // A UPN from the directory claim is used only if it validates. Otherwise the UPN claim
            // is built from the user info.
            string fullyQualifiedUpn = GetValidatedUpn(directoryClaim);

            var upnClaim = !String.IsNullOrEmpty(fullyQualifiedUpn)
                ? StandardClaims.CreateUpnClaim(fullyQualifiedUpn, issuer, originalIssuer)
                : StandardClaims.CreateUpnClaim(result.UserInfo, issuer, originalIssuer);

            // Additional claims come first, then SID, password, UPN and directory claims. Helpers
            // that return null add null entries here. A caller-supplied directory claim is already
            // in additionalClaims, so it is not added twice.
            var returnClaims = new List<Claim>(additionalClaims ?? new List<Claim>())
            {
                GetSidClaim(result.UserInfo, issuer, originalIssuer),
                GetPasswordClaim(requestToken, result.UserInfo, issuer, originalIssuer),
                upnClaim,
                //Only include the directory claim if we weren't passed one (above circumstances would prohibit.)
                claim == null ? directoryClaim : null
            };

            // Drops the null entries from helpers that could not build their claim.
            return returnClaims.WhereNotNull();
        }

        /// <summary>
        /// Rebuild the list of claims based on the list passed in.  The receipient context is provided, and the
        /// issuer for the new claims.
        /// </summary>
        /// <param name="httpContext">The http context for the claim generation</param>
        /// <param name="issuer">The issuer for the new claims</param>
        /// <param name="incomingClaimsPrincipal">The claims for the principal to reissue the claims for</param>
        /// <param name="additionalClaims">Any additional claims to use</param>
        /// <returns>The list of claims</returns>
        public virtual IEnumerable<Claim> ReissueClaims(
            HttpContextBase httpContext,
            string issuer,
            IClaimsPrincipal incomingClaimsPrincipal, 
            IEnumerable<Claim> additionalClaims)
        {
            if (null == httpContext)
            {
                throw new ArgumentNullException("httpContext");
            }

            if (null == incomingClaimsPrincipal)
            {
                throw new ArgumentNullException("incomingClaimsPrincipal");
            }

            // Every incoming claim is copied under the new issuer. Additional claims below are
            // appended unchanged, not reissued.
            var claims = incomingClaimsPrincipal.Claims
                .Select(claim => new Claim(claim, issuer))
                .ToList();

            if (null != additionalClaims)
            {
                claims.AddRange(additionalClaims);
            }

            // Searched after merging additional claims, so a directory claim supplied there
            // suppresses the lookup.
            var directoryClaim = claims.FirstOrDefault(DirectoryClaim.IsDirectoryClaim);
            
            if (null == directoryClaim)
            { 
                var sidClaim = claims.FirstOrDefault(SecurityIdentifierClaim.IsSecurityIdentifierClaim);
                if (null != sidClaim)
                {
                    // The reissuing issuer is used as both issuer and original for the newly built
                    // directory claim.
                    directoryClaim = GetDirectoryClaim(sidClaim.User(), DirectoryClaimFactory, issuer, issuer);
                    if (null != directoryClaim)
                    {
                        claims.Add(directoryClaim);
                    }
                }
            }

            // A UPN claim already present, incoming or additional, is kept. A new one is built
            // only when none exists.
            var upnClaim = claims.FirstOrDefault(claim => claim.ClaimType.Equals("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/upn", StringComparison.Ordinal));
            if (null == upnClaim)
            {
                // Falls back to parsing the identity name. Any failure to parse or build simply
                // leaves the result without a UPN claim.
                var identityName = incomingClaimsPrincipal.Name;
#pragma warning disable 168
                try
                {
                    var userInfo = UserInfo.Parse(identityName);
                    upnClaim = StandardClaims.CreateUpnClaim(userInfo.UserPrincipalName, issuer);
                    if (null != upnClaim)
                    {
                        claims.Add(upnClaim);
                    }
                }
                catch (Exception)
                {
                    //If the upn for whatever reason cannot be formed, that's just the way it is.
                }
#pragma warning restore 168
            }

            return claims;
        }

        /// <summary>
        /// Get the validated upn to supply in the upn claim if possible.
        /// </summary>
        /// <param name="directoryClaim">The directory claim to retrieve the validated upn from</param>
        /// <returns>The upn</returns>
        public static string GetValidatedUpn(Claim directoryClaim)
        {
            if (directoryClaim == null)
            {
                return null;
            }

            // Null or empty UPN on the directory claim means no validated UPN.
            var fullyQualifiedUpn = directoryClaim.GetUpn();
            if (String.IsNullOrEmpty(fullyQualifiedUpn))
            {
                return null;
            }

            try
            {
                // Returns the account form produced by validation, not the UPN as stored. Only a
                // format failure is turned into null; other exceptions propagate.
                UserInfo.ValidateUpnAccount(fullyQualifiedUpn, out string userAccount, out _);
                return userAccount;
            }
            catch (InvalidCredentialsFormatException)
            {
                //If the user can no longer be validated, return a null as the upn.
                return null;
            }
        }

        /// <summary>
        /// Construct the user's sid claim based on the user information supplied.  This includes the effective groups the user
        /// is a member of.
        /// </summary>
        /// <param name="userInfo">The user info to retrieve the claims from</param>
        /// <param name="issuer">The claim issuer</param>
        /// <param name="original">The original issuer of the claim</param>
        /// <returns>The security identifier claim on success, or null otherwise.</returns>
        public static Claim GetSidClaim(UserInfo userInfo, string issuer, string original = null)
        {
            if (null == userInfo)
            {
                return null;
            }

            if (String.IsNullOrEmpty(issuer))
            {
                return null;
            }

            // Without an original issuer, the issuer stands in as the original.
            original = String.IsNullOrEmpty(original) ? issuer : original;

            // Null groups become an empty array, which CreateSecurityIdentiferClaim rejects with
            // ArgumentNullException rather than returning null.
            return
                SecurityIdentifierClaim.CreateSecurityIdentiferClaim(
                    (IClaimsPrincipal) null, issuer, original, userInfo.UserSecurityIdentifier,
                    userInfo.Groups?.ToArray() ?? new string[0]);
        }

        /// <summary>
        /// Construct a password claim based on the user information supplied.
        /// Updates the RequestToken.RequestedLifetime as far as the shortest time one of the underlying plugins request.
        /// </summary>
        /// <param name="requestToken">Provides the preferred claim lifetime and receives updates on the underlying plugins preferred lifetime</param>
        /// <param name="userInfo">The user info to retrieve the claims from</param>
        /// <param name="issuer">The claim issuer</param>
        /// <param name="original">The original issuer of the claim</param>
        /// <returns>The password claim</returns>
        public static Claim GetPasswordClaim(RequestToken requestToken, UserInfo userInfo, string issuer, string original = null)
        {
            if (null == requestToken)
            {
                return null;
            }

            if (null == userInfo)
            {
                return null;
            }

            if (String.IsNullOrEmpty(issuer))
            {
                return null;
            }

            original = String.IsNullOrEmpty(original) ? issuer : original;

            // Without a password no claim is made, and RequestedLifetime is left untouched.
            if (null == userInfo.Password)
            {
                return null;
            }

            // RequestedLifetime must be in TimeSpan text form, e.g. "08:00:00"; otherwise Parse
            // throws FormatException.
            TimeSpan lifetime = TimeSpan.Parse(requestToken.RequestedLifetime);
            var claim = HasPasswordClaim.CreateHasPasswordClaim(
                null,
                issuer,
                original,
                userInfo.Password,
                lifetime);

            // If we have requested a lifetime that is greater than the underlying sso claim lifetime
            DateTime claimExpiry = DateTime.Parse(claim.Properties[HasPasswordClaim.ExpiryProperty]).ToUniversalTime();
            
            // Replaced with the time left until the claim expires, whether that is shorter or
            // longer than requested. Expiry 10:00, now 09:30 gives "00:30:00"; an expiry already
            // past gives a negative span.
            requestToken.RequestedLifetime = (claimExpiry - SystemTime.Now).ToString();
               
            return claim;
        }

        /// <summary>
        /// Construct the directory claim to store in the claims.
        /// </summary>
        /// <param name="userInfo">The user information containing the sid</param>
        /// <param name="directoryClaimFactory">The factory to produce directory claims from</param>
        /// <param name="issuer">The issuer to produce the claim from</param>
        /// <param name="original">The original issuer to produce the claim from</param>
        /// <returns>The directory claim or null if we didn't have enough information to construct one.</returns>
        public static Claim GetDirectoryClaim(
            UserInfo userInfo, IDirectoryClaimFactory directoryClaimFactory, string issuer, string original)
        {
            // Null user info means no directory claim.
            return null == userInfo
                ? null
                : GetDirectoryClaim(userInfo.UserSecurityIdentifier, directoryClaimFactory, issuer, original);
        }

        /// <summary>
        /// Construct the directory claim to store in the claims.
        /// </summary>
        /// <param name="userSid">The user information containing the sid</param>
        /// <param name="directoryClaimFactory">The factory to produce directory claims from</param>
        /// <param name="issuer">The issuer to produce the claim from</param>
        /// <param name="original">The original issuer to produce the claim from</param>
        /// <returns>The directory claim or null if we didn't have enough information to construct one.</returns>
        private static Claim GetDirectoryClaim(
            string userSid, IDirectoryClaimFactory directoryClaimFactory, string issuer, string original)
        {
            // Each missing input yields null rather than an exception, so callers treat null as
            // "no directory claim".
            if (String.IsNullOrEmpty(userSid))
            {
                return null;
            }

            if (null == directoryClaimFactory)
            {
                return null;
            }

            if (String.IsNullOrEmpty(issuer))
            {
                return null;
            }

            // Without an original issuer, the issuer stands in as the original.
            original = String.IsNullOrEmpty(original) ? issuer : original;
            return directoryClaimFactory.CreateDirectoryClaim(userSid, issuer, original);
        }
    }
}
