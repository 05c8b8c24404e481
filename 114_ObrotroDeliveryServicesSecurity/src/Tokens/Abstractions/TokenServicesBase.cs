/*
 * Holds token services keyed by service id through the inherited Dictionary, together with the
 * certificate manager and claims principal factory that the collection carries alongside them.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.Security.Certificates.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Tokens.Exceptions;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;

namespace Obrotro.DeliveryServices.Security.Tokens.Abstractions
{
    /// <summary>
    /// Collection of token services, indexed by service id.
    /// </summary>
    public partial class TokenServicesBase : Dictionary<string, ITokenService>, ITokenServices
    {
        /// <summary>
        /// Starts with an empty dictionary, so services are added through the inherited Dictionary
        /// members.
        /// </summary>
        public TokenServicesBase(ICertificateManager certificateManager, IClaimsPrincipalFactory claimsPrincipalFactory)
        {
            CertificateManager = certificateManager;
            ClaimsPrincipalFactory = claimsPrincipalFactory;
        }

        /// <summary>
        /// Copies the entries of tokenServices into this dictionary. ClaimsPrincipalFactory stays
        /// null with this constructor, since only the other constructor sets it.
        /// </summary>
        public TokenServicesBase(IDictionary<string, ITokenService> tokenServices, ICertificateManager certificateManager)
            : base(tokenServices)
        {
            CertificateManager = certificateManager;
        }

        /// <summary>
        /// Gets the Certificate Manager
        /// </summary>
        public ICertificateManager CertificateManager { get; protected set; }

        /// <summary>
        /// Gets the claims principal factory
        /// </summary>
        public IClaimsPrincipalFactory ClaimsPrincipalFactory { get; protected set; }
    }
}
