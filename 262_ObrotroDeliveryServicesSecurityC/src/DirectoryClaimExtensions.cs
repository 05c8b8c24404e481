using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations
{
    /// <summary>
    /// Helper methods that add directory claim specific methods to a generic Claim.
    /// </summary>
    public static class DirectoryClaimExtensions
    {
        /// <summary>
        /// Directory Claim Type Name
        /// </summary>
        public const string DirectoryClaimTypeName = "uri:obrotro.deliveryservices.claim.directoryproperties";

        /// <summary>
        /// Indicates whether a claim is a Directory Claim
        /// </summary>
        /// <param name="claim">Claim to check</param>
        /// <returns>True if the claim is a directory claim, false otherwise</returns>
        public static bool IsDirectoryClaim(this Claim claim)
        {
            // The type must match exactly, including case. A null claim throws here.
            return string.CompareOrdinal(claim.ClaimType, DirectoryClaimTypeName) == 0;
        }


        /// <summary>
        /// Gets the directory user in a Directory claim
        /// </summary>
        /// <param name="claim">
        /// Up to date directory claim
        /// </param>
        /// <returns>
        /// The value of the user in the directory, or null if the claim is not a directory claim
        /// </returns>
        public static string DirectoryUser(this Claim claim)
        {
            // Claims of other types give null, not their own value, so a non-directory claim never
            // passes as a user.
            return !IsDirectoryClaim(claim) ? null : claim.Value;
        }



        /// <summary>
        /// Select all directory claim instances from a <c>IClaimsPrincipal</c>
        /// </summary>
        /// <param name="claimsPrincipal">Principal to be searched</param>
        /// <returns>A list of directory claim instances found in the <see name="claimsPrincipal">IClaimsPrincipal</see>'s collection of claims</returns>
        public static List<Claim> DirectoryClaims(this IClaimsPrincipal claimsPrincipal)
        {
            return Claim.FindClaims(claimsPrincipal.Claims, DirectoryClaimTypeName);
        }


        /// <summary>
        /// Select the first directory claim instance from a <c>IClaimsPrincipal</c>
        /// </summary>
        /// <param name="claimsPrincipal">Principal to be searched</param>
        /// <returns>The first directory claim instance found in the <see name="claimsPrincipal">IClaimsPrincipal</see>'s collection of claims, or null</returns>
        public static Claim FirstDirectoryClaim(this IClaimsPrincipal claimsPrincipal)
        {
            return Claim.FindClaims(claimsPrincipal.Claims, DirectoryClaimTypeName).FirstOrDefault();
        }

        /// <summary>
        /// Gets the UPN in the DirectoryClaim
        /// </summary>
        /// <param name="claim">DirectoryClaim</param>
        /// <returns>UPN value</returns>
        public static string GetUpn(this Claim claim)
        {
            // Returns null both for the wrong claim type and for a directory claim without a
            // userPrincipalName property.
            return !IsDirectoryClaim(claim) || claim.Properties == null
                       ? null
                       : claim.Properties.ContainsKey("userPrincipalName") ? claim.Properties["userPrincipalName"] : null;
        }

        /// <summary>
        /// Gets the UPN of a user from the claimsPrincipal
        /// </summary>
        /// <param name="claimsPrincipal">The claimsPrincipal object contains the user's claim</param>
        /// <returns>The UPN of the user</returns>
        public static string GetUpn(this IClaimsPrincipal claimsPrincipal)
        {
            // Find the UPN claim in the claims pricipal. If found, return the value of that claim
            Claim claim = Claim.FindClaims(claimsPrincipal.Claims, "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/upn").FirstOrDefault();
            // A UPN claim takes precedence over the directory claim. Its value is returned as it
            // stands, even when empty, and stops the search.
            if (claim != null) return claim.Value;

            // Since the UPN claim was not found in the claims pricipal, search for the DirectoryClaim
            // in the claims principal.  If found, extract the UPN from the properties collection of the
            // DirectoryClaim.
            Claim directoryClaim = claimsPrincipal.FirstDirectoryClaim();
            // Only the first directory claim is consulted. A UPN held only in a later directory
            // claim is not found.
            return directoryClaim == null ? null : directoryClaim.GetUpn();
        }
    }
} // namespace Obrotro.DeliveryServices.Security.Claims.Specializations
