using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory
{
    /// <summary>
    /// Microsoft Active Directory Claim Factory.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1040:AvoidEmptyInterfaces")]
    public interface IDirectoryClaimFactory
    {
        /// <summary>
        /// Creates a directory claim object based on the specified user's security identifier.
        /// </summary>
        /// <param name="userSecurityIdentifier">The user security identifier.</param>
        /// <param name="issuer">The <b>Claim</b> <see cref="Claim.Issuer"/>.</param>
        /// <param name="original">The <b>Claim</b> <see cref="Claim.Original"/>.</param>
        /// <returns>Returns a <see cref="Claim"/> of type <i>uri:obrotro.deliveryservices.claim.directoryproperties</i></returns>
        Claim CreateDirectoryClaim(string userSecurityIdentifier,
                                   string issuer,
                                   string original);

        /// <summary>
        /// Creates a directory claim for the user with the given required properties; searchGC
        /// selects a global catalog search.
        /// </summary>
        Claim CreateDirectoryClaimForAllUserGroups(string userSecurityIdentifier, 
                                                   string userDomain, 
                                                   string issuer, 
                                                   string original, 
                                                   IEnumerable<string> requiredProperties,
                                                   bool searchGC);
    }
}
