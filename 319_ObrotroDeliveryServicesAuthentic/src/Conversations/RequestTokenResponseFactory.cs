using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Security.Claims;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Specializations;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Conversations
{
    /// <summary>
    /// Class that implements the RequestTokenResponseFactory
    /// </summary>
    public class RequestTokenResponseFactory : RequestTokenResponseFactory<RequestTokenResponse>
    {
        /// <summary>
        /// Constructor for the RequestTokenResponseFactory
        /// </summary>
        /// <param name="tokenService">The details about the token service which shall issue the token</param>
        /// <param name="httpContext">The http context in which this request is being generated</param>
        /// <param name="requestToken">The request token that initiated this conversation</param>
        /// <param name="result">The authentication result for the client authenticating</param>
        public RequestTokenResponseFactory(ITokenService tokenService, HttpContextBase httpContext, RequestToken requestToken, AuthenticationResult result, IEnumerable<Claim> additionalClaims, IClaimsFactory claimsFactory)
            : base(tokenService, requestToken)
        {
            if (result == null) { throw new ArgumentNullException("result"); }
            if (result.UserInfo == null) { throw new ArgumentOutOfRangeException("result"); }
            if (claimsFactory == null) { throw new ArgumentNullException("claimsFactory"); }

            AuthenticationResult = result;
            AdditionalClaims = additionalClaims;
            HttpContext = httpContext;
            ClaimsFactory = claimsFactory;
        }

        /// <summary>
        /// The Authentication Method Name
        /// </summary>
        public const string AuthenticationMethodName = "Obrotro Common Forms 1.0";

        /// <summary>
        /// Return the Authentication Method of the authentication result
        /// </summary>
        public override string AuthenticationTypeId { get { return AuthenticationMethodName; } }

        /// <summary>
        /// The User identity as used within this factory class.
        /// Used for authenticated mode conversations and some claims APIs
        /// </summary>
        protected override string UserIdentity
        {
            get { return AuthenticationResult.UserInfo.UserIdentity; }
        }

        /// <summary>
        /// Gets the IClaimsFactory sidecar
        /// </summary>
        protected IClaimsFactory ClaimsFactory { get; private set; }

        /// <summary>
        /// Exposes the HttpContext for this conversation
        /// </summary>
        protected HttpContextBase HttpContext { get; private set; }

        /// <summary>
        /// Exposes the reported authentication result
        /// </summary>
        protected AuthenticationResult AuthenticationResult { get; private set; }

        /// <summary>
        /// Exposes the additional claims
        /// </summary>
        protected IEnumerable<Claim> AdditionalClaims { get; private set; }

        /// <summary>
        /// Used to define specific claims to include in the token
        /// </summary>
        protected override IEnumerable<Claim> GetClaims()
        {
            return
                ClaimsFactory.BuildClaims(HttpContext, RequestToken, AuthenticationResult, TokenService.Id, TokenService.Id, AdditionalClaims).WhereNotNull();
        }
        

        /// <summary>
        /// Helper to build a SID claim
        /// </summary>
        /// <param name="issuer">The issuer value.</param>
        /// <param name="userInfo">The AuthenticationResult UserInfo object</param>
        /// <returns>The claim created out of the provided value, null if none.</returns>
        protected static Claim GetSidClaim(string issuer, UserInfo userInfo)
        {
            return SecurityIdentifierClaim.CreateSecurityIdentiferClaim(null, issuer, issuer, userInfo.UserSecurityIdentifier,
                new List<string>(userInfo.Groups).ToArray());
        }


        /// <summary>
        /// Create a claim to represent the user directory and distinguished name.
        /// </summary>
        protected Claim GetDirectoryClaim()
        {
            IDirectoryClaimFactory directoryClaimFactory = ServiceLocation.GetInstanceOrDefault<IDirectoryClaimFactory>();
            if (directoryClaimFactory == null) { return null; }

            var issuer = TokenService.Id;
            return directoryClaimFactory.CreateDirectoryClaim(AuthenticationResult.UserInfo.UserSecurityIdentifier, issuer, issuer);
        }
    }
}
