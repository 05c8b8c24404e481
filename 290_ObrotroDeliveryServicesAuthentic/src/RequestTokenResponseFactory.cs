/*
 * Builds the token response for a successful explicit authentication on top of the generic base
 * factory, which receives the token service and request token. The overrides supply a fixed
 * authentication type id, the user identity from the authentication result, and claims from the
 * injected claims factory. AddExtensions then attaches a list holding exactly the one
 * CredentialUpdateInfo given to the constructor, after filling in its Name and, if empty, its Id.
 */
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Security.Messages.Extensions;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;

namespace Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon
{
    /// <summary>
    /// Used for creation of the <see cref"RequestTokenResponse"/> from the explicit flow authentication
    /// when it is successful.
    /// </summary>
    public class RequestTokenResponseFactory : RequestTokenResponseFactory<RequestTokenResponseWithCredentialUpdate>
    {
        private readonly AuthenticationResult Result;
        private readonly HttpContextBase HttpContext;
        private readonly CredentialUpdateInfo CredentialUpdateInfo;
        private readonly IClaimsFactory ClaimsFactory;

        public const string AuthenticationMethodName = "Obrotro Common Forms 1.0";

        public RequestTokenResponseFactory(ITokenService tokenService, HttpContextBase httpContext, RequestToken requestToken, AuthenticationResult result, IClaimsFactory claimsFactory, CredentialUpdateInfo updateInfo)
            : base (tokenService, requestToken)
        {
            // The result, claims factory and update info must be non-null, and each one fails with
            // its own parameter name. httpContext is stored unchecked and only handed on to
            // BuildClaims.
            if (result == null)
                throw new ArgumentNullException("result");
            if (claimsFactory == null)
                throw new ArgumentNullException("claimsFactory");
            if (updateInfo == null)
                throw new ArgumentNullException("updateInfo");

            this.CredentialUpdateInfo = updateInfo;
            this.Result = result;
            this.HttpContext = httpContext;
            this.ClaimsFactory = claimsFactory;
        }

        [Localizable(false)]
        public override string AuthenticationTypeId
        {
            get { return AuthenticationMethodName; }
        }

        protected override string UserIdentity
        {
            get { return this.Result.UserInfo.UserIdentity; }
        }

        protected override IEnumerable<Security.Claims.Claim> GetClaims()
        {
            // The token service Id is passed for two parameters, and the last argument is null.
            return this.ClaimsFactory.BuildClaims(this.HttpContext, 
                                                    this.RequestToken, 
                                                    this.Result,
                                                    this.TokenService.Id,
                                                    this.TokenService.Id, null);
        }

        protected override void AddExtensions(RequestTokenResponseWithCredentialUpdate tokenResponse)
        {
            var updates = new List<CredentialUpdateInfo>();
            // Name becomes the Domain for a domain user name, otherwise the UpnSuffix for a user
            // principal name, otherwise empty. This writes to the CredentialUpdateInfo object the
            // caller supplied.
            this.CredentialUpdateInfo.Name = (this.Result.UserInfo.IsDomainUserName) ? this.Result.UserInfo.Domain : 
                                                                    (this.Result.UserInfo.IsUserPrincipalName)? this.Result.UserInfo.UpnSuffix: String.Empty;
            // An empty Id falls back to AuthenticationTypeId, "Obrotro Common Forms 1.0".
            if(CredentialUpdateInfo.Id.Length == 0)
            {
                CredentialUpdateInfo.Id = AuthenticationTypeId;
            }
            
            updates.Add(CredentialUpdateInfo);
            // Any previous CredentialUpdateList on the response is replaced by this one-entry
            // list.
            tokenResponse.CredentialUpdateList = updates;
        }

    }
}
