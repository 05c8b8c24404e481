/*
 * Declares the WCF service contract through which a client asks a server to build a directory
 * claim for a user security identifier. Both operations return a serializable Xml.Claim.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Delegated
{
    [ServiceContract(Namespace = "http://Obrotro/Claims/DelegatedDirectoryClaimFactory")]
    public interface IDelegatedDirectoryClaimFactory
    {
        [OperationContract]
        Xml.Claim CreateDirectoryClaim(String userSecurityIdentifier,
                                   String issuer,
                                   String original,
                                   IEnumerable<string> requiredProperties);

        /// <summary>
        /// This operation also takes the user's domain and a searchGC flag; the implementing
        /// service decides what they select.
        /// </summary>
        [OperationContract]
        Xml.Claim CreateDirectoryClaimForAllUserGroups(String userSecurityIdentifier,
                                                   String userDomain,
                                                   String issuer,
                                                   String original,
                                                   IEnumerable<string> requiredProperties,
                                                   bool searchGC);
    }
}
