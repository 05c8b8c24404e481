using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Web;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Security.Claims;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Security.Messages.Extensions;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;


namespace Obrotro.DeliveryServices.Authentication.GallaVik.Controllers
{
    /// <summary>Factory class for AG Basic to build a RequestTokenResponse</summary>
    public class RequestTokenResponseFactory : RequestTokenResponseFactory<RequestTokenResponseWithCredentialUpdate>
    {
        /// <summary>Identifier for AG Basic authentication type used in request tokens and credential update</summary>
        public const string AuthenticationMethodName = "Obrotro AG Basic";

        /// <summary>HTTP context for parsing information</summary>
        private readonly HttpContextBase HttpContext;

        /// <summary> AuthenticationResult for the authentication </summary>
        private readonly AuthenticationResult AuthenticationResult;

        /// <summary> The AdditionalClaims to add </summary>
        private readonly IEnumerable<Claim> AdditionalClaims;

        /// <summary> The CredentialUpdateInfo to add </summary>
        private readonly CredentialUpdateInfo CredentialUpdateInfo;

        /// <summary> The factory to build the claims with </summary>
        private readonly IClaimsFactory ClaimsFactory;

        ///<summary>Initializes the response factory and sets the factory parameters</summary>
        ///<param name="tokenService">The ITokenService instance to be used.</param>
        ///<param name="httpContext">The HttpContext.</param>
        ///<param name="requestToken">The object holding parameters of the incoming request.</param>
        ///<param name="result">The AuthenticationResult.</param>
        ///<param name="additionalClaims">The AdditionalClaims to add.</param>
        ///<param name="updateInfo">The CredentialUpdateInfo to add.</param>
        ///<param name="claimsFactory">The factory to build the claims with.</param>
        public RequestTokenResponseFactory(ITokenService tokenService, HttpContextBase httpContext, RequestToken requestToken, AuthenticationResult result, IEnumerable<Claim> additionalClaims, CredentialUpdateInfo updateInfo, IClaimsFactory claimsFactory)
            : base(tokenService, requestToken)
        {
            if (updateInfo == null) throw new ArgumentNullException("updateInfo");
            if (result == null) throw new ArgumentNullException("result");
            if (claimsFactory == null) throw new ArgumentNullException("claimsFactory");

            AuthenticationResult = result;
            // AdditionalClaims may be null; it is passed unchecked to BuildClaims.
            AdditionalClaims = additionalClaims;
            CredentialUpdateInfo = updateInfo;
            ClaimsFactory = claimsFactory;

            // HttpContext is not null-checked, unlike the other arguments; it is only handed on to
            // the claims factory.
            HttpContext = httpContext;
        }

        /// <summary>Gets the authentication type identifier.</summary>
        [ExcludeFromCodeCoverage]
        public override string AuthenticationTypeId
        {
            get { return AuthenticationMethodName; }
        }

        /// <summary>Gets the user identity for the token response.</summary>
        [ExcludeFromCodeCoverage]
        protected override string UserIdentity
        {
            // This assumes AuthenticationResult.UserInfo is set; the constructor checks only that
            // result is not null.
            get { return AuthenticationResult.UserInfo.UserIdentity; }
        }

        /// <summary>Gets the claims for an AG Basic user.</summary>
        protected override IEnumerable<Claim> GetClaims()
        {
            // TokenService.Id is passed for two arguments. WhereNotNull drops any null claims the
            // factory returns.
            return ClaimsFactory.BuildClaims(HttpContext, RequestToken, AuthenticationResult, TokenService.Id, TokenService.Id, AdditionalClaims).WhereNotNull();
        }

        ///<summary>Adds the extensions credential update list extension to the tokenResponse</summary>
        ///<param name="tokenResponse">The tokenResponse to add the extensions to</param>
        protected override void AddExtensions(RequestTokenResponseWithCredentialUpdate tokenResponse)
        {
            // The response always carries exactly one credential update entry, replacing any list
            // it already held.
            List<CredentialUpdateInfo> infos = new List<CredentialUpdateInfo>();
            // A domain user name gives the domain, a UPN gives its suffix, and any other form
            // gives an empty name. Domain wins when both flags are set.
            CredentialUpdateInfo.Name = AuthenticationResult.UserInfo.IsDomainUserName ? AuthenticationResult.UserInfo.Domain : (AuthenticationResult.UserInfo.IsUserPrincipalName ? AuthenticationResult.UserInfo.UpnSuffix : string.Empty);

            // add credential update info
            if (CredentialUpdateInfo.Id.Length == 0)
            {
                // An empty Id falls back to "Obrotro AG Basic", while an Id that is already set
                // is kept. Id must not be null here, or Length throws.
                CredentialUpdateInfo.Id = AuthenticationTypeId;
            }

            infos.Add(CredentialUpdateInfo);
            tokenResponse.CredentialUpdateList = infos;
        }
    }
}
