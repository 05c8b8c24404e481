using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Configuration;
using Obrotro.DeliveryServices.Security.Cryptography.Signature;
using Obrotro.DeliveryServices.Security.Tokens.Exceptions;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using System.Security.Cryptography.X509Certificates;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Properties;

namespace Obrotro.DeliveryServices.Security.Tokens.Abstractions
{
    /// <summary>
    /// Base class for STS
    /// </summary>
    public partial class TokenServiceBase : ITokenService
    {
        /// <summary>
        /// Only the id is validated; every other argument, including null, is stored as given, so
        /// members must cope with null relying parties, issuers, audiences or factory.
        /// </summary>
        public TokenServiceBase(string id, string displayName, IRelyingParties relyingParties, ITrustedIssuers trustedIssuers, ICollection<Uri> allowedAudiences, IClaimsPrincipalFactory claimsFactory)
        {
            // Validate the Id
            if (String.IsNullOrEmpty(id))
            {
                // Both null and empty ids take this path, so an empty id also surfaces as
                // ArgumentNullException.
                throw new ArgumentNullException("id");
            }

            Id = id;
            DisplayName = displayName;
            RelyingParties = relyingParties;
            TrustedIssuers = trustedIssuers;
            ClaimsPrincipalFactory = claimsFactory;
            // The audience collection is kept by reference, so later changes by the caller change
            // what VerifyAudience accepts.
            AllowedAudiences = allowedAudiences;
        }

        /// <summary>
        /// Gets the ID
        /// </summary>
        public string Id { get; protected set; }

        /// <summary>
        /// Gets the Display Name
        /// </summary>
        public string DisplayName { get; protected set; }

        /// <summary>
        /// Gets the relying parties (RPs)
        /// </summary>
        public IRelyingParties RelyingParties { get; protected set; }

        /// <summary>
        /// Gets the trusted issuers
        /// </summary>
        public ITrustedIssuers TrustedIssuers { get; protected set; }

        /// <summary>
        /// Gets the allowed audiences.
        /// </summary>
        public ICollection<Uri> AllowedAudiences { get; protected set; }

        /// <summary>
        /// Gets the claims for principals returned from this service.
        /// </summary>
        public IClaimsPrincipalFactory ClaimsPrincipalFactory { get; protected set; }

        /// <summary>
        /// Issue a token for this service.
        /// </summary>
        /// <param name="principal">Claims requested</param>
        /// <param name="tokenRequest">Information about the request</param>
        /// <returns>The issued token</returns>
        public virtual IToken TokenForSelf(IClaimsPrincipal principal, RequestToken tokenRequest)
        {
            // Checked first because the ServiceId of the request is read and may be overwritten
            // below.
            if (tokenRequest == null)
            {
                throw new ArgumentNullException("tokenRequest");
            }

            // Check that it's intended for this service
            //
            // Note that we don't have a separate audience - 
            // we assume that this is the default audience. If there's an audience,
            // it had better be me!
            if (String.IsNullOrEmpty(tokenRequest.ServiceId) ||
                String.Compare(tokenRequest.ServiceId, Id, StringComparison.OrdinalIgnoreCase) == 0)
            {
                // service is empty or matches this service - give it our ID
                tokenRequest.ServiceId = Id;
                // ServiceId has been set to this service's Id before the call, so TokenForService
                // always sees a concrete target even when the caller left it empty.
                return TokenForService(principal, tokenRequest);
            }
            // An empty ServiceId never reaches this point; the placeholder only guards the log
            // format.
            Diagnostics.Trace.Tracer.WriteError(@"TokenforSelf() Request was for service: {0}. Should have been: {1}",
                String.IsNullOrEmpty(tokenRequest.ServiceId) ? "<Empty>" : tokenRequest.ServiceId,
                Id);
            // Any ServiceId other than empty or this Id (case-insensitive) is rejected, so a
            // request cannot be redirected to another service through this method.
            throw new NotForServiceException();
            
        }

        /// <summary>
        /// Verify the given service URL matches the list of audiences that this
        /// STS serves. If the list of audiences is empty, the
        /// service URL is not verified.
        /// </summary>
        /// <param name="serviceUrl">The URL specified as the service's URL.</param>
        public void VerifyAudience(Uri serviceUrl)
        {
            if (serviceUrl == null)
            {
                throw new ArgumentNullException("serviceUrl");
            }

            // A null or empty list disables the check entirely: every URL is accepted.
            if (AllowedAudiences == null || AllowedAudiences.Count == 0)
            {
                Diagnostics.Trace.Tracer.WriteVerbose("[VerifyAudience] The audience restriction list is empty");
                return;
            }

            if (AllowedAudiences.Any(audience => (String.Compare(audience.Scheme, serviceUrl.Scheme, StringComparison.OrdinalIgnoreCase) == 0
                         && String.Compare(audience.Authority, serviceUrl.Authority, StringComparison.OrdinalIgnoreCase) == 0)))
            {
                return;
            }

            Diagnostics.Trace.Tracer.WriteError("{0} is not an allowed audience for token service: {1}", serviceUrl, Id);

            // The message uses the same URL and Id as the trace line above, so logs and the
            // exception text line up.
            throw new InvalidAudienceException(String.Format(Properties.Resources.InvalidAudienceFormat, serviceUrl, Id));
        }

        #region Helper methods

        /// <summary>
        /// Determines the expiry for a token for a relying party, taking
        /// into account the relying party's maximum token lifetime.
        /// </summary>
        /// <param name="relyingParty">the RP (optional)</param>
        /// <param name="requested">max expiry of token requested.</param>
        /// <returns>the actual max token length, for RP</returns>
        protected static TimeSpan LimitExpiry(IRelyingParty relyingParty, TimeSpan requested)
        {
            // Returns the smaller of the request and the RP cap; with no RP the request is
            // returned uncapped. For example, a request of 8 hours against a cap of 1 hour gives 1
            // hour, and a request of 30 minutes gives 30 minutes.
            return ((null == relyingParty) || (requested <= relyingParty.MaxTokenLifetime))
                        ? requested
                        : relyingParty.MaxTokenLifetime;
        }

        #endregion Helper methods
    }
}
