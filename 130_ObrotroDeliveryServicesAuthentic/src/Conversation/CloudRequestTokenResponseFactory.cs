/*
 * Builds the token response for a cloud forms authentication. The constructor requires an
 * authentication result and a claims factory. HTTP context, credential update info and directory
 * attributes are optional and stored as given. GetClaims collects up to three extra claims: a
 * directory claim when attributes exist, a subject claim and an auth-domain claim. It then hands
 * these to the claims factory, using the token service id as both issuer and original issuer.
 * AddExtensions attaches the credential update info only when some was supplied, and it sets that
 * object's Name and, if empty, its Id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.Diagnostics;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Security.Claims;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Security.Messages.Extensions;
using Obrotro.DeliveryServices.Security.Tokens;
using System.Web;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using Obrotro.DeliveryServices.Security.Tokens.Jwt.Jwt.Claims;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.Conversation
{
    /// <summary>
    /// The generic argument fixes the response type as one that can carry a credential update list,
    /// which AddExtensions fills.
    /// </summary>
    public class CloudRequestTokenResponseFactory : RequestTokenResponseFactory<RequestTokenResponseWithCredentialUpdate>
    {
        /// <summary>
        /// The string : "Obrotro Common Forms 1.0".
        /// </summary>
        public const string AuthenticationMethodName = "Obrotro Common Forms 1.0";

        private readonly AuthenticationResult _result;
        private readonly HttpContextBase _httpContext;
        private readonly CredentialUpdateInfo _credentialUpdateInfo;
        private readonly IClaimsFactory _claimsFactory;
        /// <summary>
        /// May be null or empty. Both cases mean no directory claim is added.
        /// </summary>
        private readonly Dictionary<string, string> _directoryAttributes;

        /// <summary>
        /// The authentication method
        /// </summary>
        [Localizable(false)]
        public override string AuthenticationTypeId { get; } = AuthenticationMethodName;

        /// <summary>
        /// Initializes a new instance of the <see cref="CloudRequestTokenResponseFactory"/> class.
        /// </summary>
        /// <param name="tokenService">The token issuing service.</param>
        /// <param name="httpContext">The http context</param>
        /// <param name="requestToken">The request token.</param>
        /// <param name="result">The authentication result.</param>
        /// <param name="claimsFactory"> </param>
        /// <param name="updateInfo">Optional parameter to include credential update information.</param>
        /// <param name="directoryAttributes">Optional additional directory attributes</param>
        public CloudRequestTokenResponseFactory(ITokenService tokenService, HttpContextBase httpContext, RequestToken requestToken, AuthenticationResult result,
            IClaimsFactory claimsFactory, CredentialUpdateInfo updateInfo, Dictionary<string, string> directoryAttributes) : base(tokenService, requestToken)
        {
            // Only these two arguments are validated; the others may be null.
            if (result == null)
            {
                throw new ArgumentNullException("result");
            }
            if (claimsFactory == null)
            {
                throw new ArgumentNullException("claimsFactory");
            }
            _credentialUpdateInfo = updateInfo;
            _result = result;
            _httpContext = httpContext;
            _claimsFactory = claimsFactory;
            _directoryAttributes = directoryAttributes;

            // The attribute listing is built only when verbose tracing is on, so the loop costs
            // nothing otherwise. It writes every key and value to the trace.
            if (CloudFormsTracer.Tracer.TraceVerbose)
            {
                if (directoryAttributes == null || directoryAttributes.Count == 0 )
                {
                    CloudFormsTracer.Tracer.WriteVerbose("[CloudRequestTokenResponseFactory] No directory attributes specified.");
                }
                else
                {
                    CloudFormsTracer.Tracer.WriteVerbose("[CloudRequestTokenResponseFactory] Directory attributes:");
                    foreach (var d in directoryAttributes.Keys)
                    {
                        CloudFormsTracer.Tracer.WriteVerbose("{0} has value: {1}", d, directoryAttributes[d]);
                    }
                }
            }
        }


        /// <summary>
        /// Gets user identity.
        /// </summary>
        protected override string UserIdentity
        {
            // Reads through result.UserInfo, which the constructor does not check, so UserInfo
            // must be non-null.
            get { return _result.UserInfo.UserIdentity; }
        }

        /// <summary>
        /// Gets claims.
        /// </summary>
        /// <returns>User claims.</returns>
        protected override IEnumerable<Claim> GetClaims()
        {
            var claims = new List<Claim>();

            // With a null dictionary the null-conditional yields a null count, and null > 0 is
            // false. Null and empty both skip the directory claim.
            if (_directoryAttributes?.Count > 0)
            {
                claims.Add(DirectoryClaim.CreateDirectoryClaim(null,
                    _result.UserInfo.UserSecurityIdentifier, TokenService.Id, TokenService.Id, _directoryAttributes));
            }

            // The subject claim is always added with a single-space value.
            claims.Add(AthenaSubjectClaim.Create(" ", TokenService.Id));
            
            // When no ICloudCustomer is registered, the auth-domain claim gets a single-space
            // value. Otherwise it carries the customer's AuthDomain and ObrotroCloudCustomerId.
            var cloudCustomer = ServiceLocation.GetInstanceOrDefault<ICloudCustomer>();
            claims.Add(cloudCustomer == null ?
                AuthDomainClaim.Create(" ", TokenService.Id) :
                AuthDomainClaim.Create(cloudCustomer.AuthDomain, TokenService.Id, null, null, cloudCustomer.ObrotroCloudCustomerId));

            CloudFormsTracer.Tracer.WriteVerbose("[CloudRequestTokenResponseFactory] GetClaims {0}specifying additional attributes",
                claims.Count > 0 ? "" : "not ");

            // The collected claims go in as the last argument, and whatever the claims factory
            // returns is passed back unchanged.
            var builtClaims = _claimsFactory.BuildClaims(_httpContext, RequestToken, _result, TokenService.Id, TokenService.Id, claims);

            return builtClaims;
        }

        /// <summary>
        /// Adds update credential with new password to the message.
        /// </summary>
        /// <param name="tokenResponse">The token response to add the update credential extension.</param>
        protected override void AddExtensions(RequestTokenResponseWithCredentialUpdate tokenResponse)
        {
            // A null update info, as on the federation path, leaves the response without a
            // credential update list.
            if (_credentialUpdateInfo == null)
            {
                return;
            }

            var credentialUpdateInfoList = new List<CredentialUpdateInfo>();
            // Name is the domain for a domain-style user name, otherwise the UPN suffix for a user
            // principal name, otherwise the empty string. This mutates the instance the caller
            // passed in.
            _credentialUpdateInfo.Name = _result.UserInfo.IsDomainUserName ? _result.UserInfo.Domain : (_result.UserInfo.IsUserPrincipalName ? _result.UserInfo.UpnSuffix : String.Empty);
            // Id must be non-null here. An empty Id becomes "Obrotro Common Forms 1.0", while a
            // non-empty one is kept.
            if (_credentialUpdateInfo.Id.Length == 0)
            {
                _credentialUpdateInfo.Id = AuthenticationTypeId;
            }
            credentialUpdateInfoList.Add(_credentialUpdateInfo);
            // Replaces any existing list with a single entry.
            tokenResponse.CredentialUpdateList =  credentialUpdateInfoList;
        }
    }
}
