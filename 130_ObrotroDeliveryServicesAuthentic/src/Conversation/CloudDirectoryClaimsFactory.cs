using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.Diagnostics;
using Obrotro.DeliveryServices.Security.Claims;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.IdentityService;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.Conversation
{
    /// <summary>
    /// Provides the directory element of provided cloud user name claims.
    /// </summary>
    public class CloudDirectoryClaimsFactory : IDirectoryClaimFactory
    {
        /// <summary>
        /// The instance of the identity service.
        /// </summary>
        public IIdentityService IdentityService { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CloudDirectoryClaimsFactory"/> class.
        /// </summary>
        public CloudDirectoryClaimsFactory(IIdentityService identityService)
        {
            // Fails at construction so a missing service surfaces at wiring time, not on the first
            // claim request.
            if (identityService == null) throw new ArgumentNullException("identityService");
            IdentityService = identityService;
        }

        /// <summary>
        /// Creates the directory claim.
        /// </summary>
        /// <param name="userSecurityIdentifier">The user security identifier.</param>
        /// <param name="issuer">The issuer</param>
        /// <param name="original">The original</param>
        /// <returns>
        /// A directory claim
        /// </returns>
        public Claim CreateDirectoryClaim(string userSecurityIdentifier, string issuer, string original)
        {
            try
            {
                // The directory element is left null; the attributes come from the identity
                // service, looked up with the same identifier the claim carries.
                return DirectoryClaim.CreateDirectoryClaim(
                    null,
                    userSecurityIdentifier,
                    issuer, original, IdentityService.GetUserAttributes(userSecurityIdentifier, false));
            }
            catch(Exception ex)
            {
                // Traced here because the caller may swallow it; the bare throw keeps the original
                // stack trace.
                CloudFormsTracer.Tracer.WriteError("[CloudDirectoryCalimsFactory] Unable to create Directory claim. The error was: {0}", ex);
                throw;
            }
        }

        /// <summary>
        /// Only single-claim creation is supported; any request for all user groups with extra
        /// properties throws.
        /// </summary>
        public Claim CreateDirectoryClaimForAllUserGroups(string userSecurityIdentifier, string userDomain, string issuer, string original,
            IEnumerable<string> requiredProperties, bool searchGC)
        {
            throw new NotImplementedException("CloudDirectoryClaimsFactory does not support a request for claims with additional properties and all user groups.");
        }      
    }
}
