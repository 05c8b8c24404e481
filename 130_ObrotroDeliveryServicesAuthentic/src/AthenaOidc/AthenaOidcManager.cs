/*
 * Runs the OpenID Connect authorization-code flow against the Athena identity provider, from
 * building the sign-in URL through to a verified account. The static async Create factory fetches
 * the discovery document and, when one is listed, the JSON Web Key set, then passes them to the
 * protected constructor; after that every instance property is read-only.
 * GetAthenaOidcAuthenticationRequestUri builds the URL that starts sign-in. ProcessWebViewResponse
 * later takes the web view's JSON result, redeems the code for tokens, validates the ID token,
 * resolves the user through a Graph API and verifies the account through the identity service. The
 * token, user-info and Graph clients are fetched from the service locator on each call. Most
 * failures are logged and turned into null or an error status rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IdentityModel.Tokens;
using System.Linq;
using System.Security.Claims;
using System.Text;
using System.Threading.Tasks;
using Obrotro.DeliveryServices.Authentication.Cloud.Configuration.Athena;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Discovery;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Interfaces;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Models;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Models.AzureAdGraph;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Models.MicrosoftGraph;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.Conversation;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.Diagnostics;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.IdentityService;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Security.Tokens.Jwt.Jwt;
using Obrotro.DeliveryServices.ServiceLocator;
using JwtHeader = Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Discovery.JwtHeader;
using OidcIdToken = Obrotro.DeliveryServices.Security.Tokens.Jwt.Jwt.Models.OidcIdToken;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc
{
    /// <summary>
    ///     Processes OIDC protocol related requests.
    /// </summary>
    /// <seealso cref="http://openid.net/specs/openid-connect-core-1_0.html#CodeFlow" />
    public class AthenaOidcManager
    {
        /// <summary>
        ///     Create an instance of <see cref="AthenaOidcManager" />.
        /// </summary>
        /// <param name="athenaOidcSettings">The Athena OIDC settings, containing a discovery endpoint and a client_id and client_secret.</param>
        /// <param name="athenaOidcDiscovery">The Athena OIDC Discovery document.</param>
        /// <param name="keys">The keys to be used for token validation.</param>
        /// <param name="identityService">The identity service.</param>
        /// <param name="tokenValidator">The token validator to be used.</param>
        protected AthenaOidcManager(AthenaSettings athenaOidcSettings, AthenaOidcDiscovery athenaOidcDiscovery,
            JsonWebKeys keys, IIdentityService identityService, IAthenaTokenValidator tokenValidator)
        {
            // These all have to be set.
            if (athenaOidcSettings == null)
            {
                // Each required argument fails fast here, so the properties read later by
                // IsConfiguredForCodeFlow and ProcessWebViewResponse can assume Settings,
                // DiscoveryDocument, IdentityService and TokenValidator are set.
                throw new ArgumentNullException("athenaOidcSettings");
            }
            if (athenaOidcDiscovery == null)
            {
                throw new ArgumentNullException("athenaOidcDiscovery");
            }
            if (identityService == null)
            {
                throw new ArgumentNullException("identityService");
            }
            if (tokenValidator == null)
            {
                throw new ArgumentNullException("tokenValidator");
            }

            // keys is the one argument not checked for null, because Create passes null when the
            // discovery document lists no key set endpoint.
            Settings = athenaOidcSettings;
            DiscoveryDocument = athenaOidcDiscovery;
            Keys = keys;
            IdentityService = identityService;
            TokenValidator = tokenValidator;
        }

        /// <summary>
        ///     Gets the Athena OIDC settings.
        /// </summary>
        public AthenaSettings Settings { get; }

        /// <summary>
        ///     Gets the Athena OIDC discovery document.
        /// </summary>
        public AthenaOidcDiscovery DiscoveryDocument { get; }

        /// <summary>
        ///     Gets the JSON Web Keys.
        /// </summary>
        public JsonWebKeys Keys { get; }

        /// <summary>
        ///     Gets the identity service to be used to resolve users.
        /// </summary>
        public IIdentityService IdentityService { get; }

        /// <summary>
        ///     Gets the Athena token validator to be used.
        /// </summary>
        public IAthenaTokenValidator TokenValidator { get; }

        /// <summary>
        ///     Create an instance of <see cref="AthenaOidcManager" />, that has the OIDC discovery endpoint opened.
        /// </summary>
        /// <param name="athenaOidcSettings">The Athena OIDC settings, containing a discovery endpoint and a client_id and client_secret.</param>
        /// <param name="identityService">The identity service.</param>
        /// <param name="tokenValidator">The token validator to be used.</param>
        public static async Task<AthenaOidcManager> Create(AthenaSettings athenaOidcSettings,
            IIdentityService identityService, IAthenaTokenValidator tokenValidator)
        {
            // These checks repeat the constructor's so that argument errors are raised before any
            // network request is made.
            if (athenaOidcSettings == null)
            {
                throw new ArgumentNullException("athenaOidcSettings");
            }
            if (identityService == null)
            {
                throw new ArgumentNullException("identityService");
            }
            if (tokenValidator == null)
            {
                throw new ArgumentNullException("tokenValidator");
            }

            // With no discovery endpoint configured, the result is null rather than an exception,
            // so callers of Create must handle a null manager.
            if (athenaOidcSettings.DiscoveryEndpoint == null)
            {
                return null;
            }

            try
            {
                // ConfigureAwait(false) lets the continuations run without returning to the
                // caller's synchronization context; both awaits below do the same.
                AthenaOidcDiscovery discoveryDocument =
                    await
                        AthenaOidcDiscovery.FromEndpoint(athenaOidcSettings.DiscoveryEndpoint.ToString())
                            .ConfigureAwait(continueOnCapturedContext: false);

                // Keys stays null when the discovery document has no key set endpoint; the manager
                // is still built in that case.
                JsonWebKeys keys = null;
                if (!String.IsNullOrWhiteSpace(discoveryDocument.KeySetEndpoint))
                {
                    keys = await JsonWebKeys.FromEndpoint(discoveryDocument.KeySetEndpoint)
                        .ConfigureAwait(continueOnCapturedContext: false);
                }

                return new AthenaOidcManager(athenaOidcSettings, discoveryDocument, keys, identityService,
                    tokenValidator);
            }
            catch (Exception exception)
            {
                // The exception is logged and rethrown with a bare throw, which keeps its stack
                // trace, so a failed discovery or key download reaches the caller of Create.
                CloudFormsLogger.LogOidcDiscoveryException(exception);
                throw;
            }
        }

        /// <summary>
        ///     Gets the URL that should be used to initiate authentication.
        /// </summary>
        /// <param name="redirectUri">The Uri that user agent should redirect to after authentication has completed.</param>
        /// <param name="relayState">(Optional) A value that should be passed back unmodified to the acknowledgement endpoint.</param>
        /// <seealso cref="http://openid.net/specs/openid-connect-basic-1_0.html#CodeFlow" />
        public string GetAthenaOidcAuthenticationRequestUri(string redirectUri, string relayState)
        {
            // A null, empty or whitespace redirect URI is rejected with ArgumentNullException, not
            // an error result.
            if (String.IsNullOrWhiteSpace(redirectUri))
            {
                throw new ArgumentNullException("redirectUri");
            }

            // If the discovery document lacks an authorization or token endpoint, or the client id
            // or secret is blank, null is returned instead of a URL.
            if (!IsConfiguredForCodeFlow)
            {
                CloudFormsTracer.Tracer.WriteError(
                    "[GetAthenaOidcAuthenticationRequestUri] The IdP has not been configured, or is not configured for the code-flow.");
                return null;
            }

            // response_mode form_post asks the provider to return the code in a POSTed form body
            // to the redirect URI, and response_type code selects the authorization-code flow.
            // acr_values joins the configured AuthDomain with a fixed product value: an AuthDomain
            // of "example" gives "tenant:example product:fd".
            var queryStringParameters = new NameValueCollection
            {
                {"client_id", Settings.ClientSettings.Id},
                {"redirect_uri", redirectUri},
                {"response_mode", "form_post"},
                {"response_type", "code"},
                {"scope", "openid profile email ctx_principal_aliases"},
                {"acr_values", "tenant:" + Settings.AuthDomain + " product:fd"}
            };
            // state is added only for a non-null relayState, so an empty string is still sent as
            // an empty state parameter.
            if (relayState != null)
            {
                queryStringParameters.Add("state", relayState);
            }

            // Each key and value goes through UrlDataEncode and the pairs are joined with "&" in
            // insertion order, e.g. "client_id=abc&redirect_uri=...&response_mode=form_post&...".
            // The result is appended after "?" to the discovery document's authorization endpoint.
            string queryString = String.Join("&",
                queryStringParameters.AllKeys.Select(
                    key => key.UrlDataEncode() + "=" + queryStringParameters[key].UrlDataEncode()));

            return DiscoveryDocument.AuthorizationEndpoint + "?" + queryString;
        }

        /// <summary>
        /// Gets the ID token and access/refresh tokens from the code.
        /// </summary>
        /// <param name="code">The code returned from authorization server.</param>
        /// <param name="redirectUri">The authorization code was returned to this redirect Uri.</param>
        public async Task<AthenaToken> GetTokenFromCode(string code, Uri redirectUri)
        {
            // A blank code or a null redirect URI yields null after logging; no request is made.
            if (string.IsNullOrWhiteSpace(code) || redirectUri == null)
            {
                CloudFormsTracer.Tracer.WriteError(
                    "[AthenaOidcManager.GetTokenFromCode] Either the code or the redirect Uri was not specified.");
                return null;
            }

            IAthenaTokenClientAsync azureAdB2CTokenClient = ServiceLocation.GetInstanceOrDefault<IAthenaTokenClientAsync>();
            // The token client is looked up from the service locator on each call. The redirect
            // URI is sent with the code because OAuth 2.0 requires it to match the one used in the
            // authorization request. When no client is registered, the method logs and returns
            // null.
            if (azureAdB2CTokenClient != null)
            {
                // Exchange the access code for the tokens.
                AthenaToken athenaToken =
                    await azureAdB2CTokenClient.GetAthenaToken(redirectUri.ToString(), code)
                        .ConfigureAwait(continueOnCapturedContext: false);

                return athenaToken;
            }

            CloudFormsTracer.Tracer.WriteError(
                "[AthenaOidcManager.GetTokenFromCode] Failed to find an implementation of IAthenaTokenClientAsync.");

            return null;
        }

        /// <summary>
        /// Gets whether the instance has been configured for the code-flow.
        /// </summary>
        public bool IsConfiguredForCodeFlow
        {
            get
            {
                // Settings and DiscoveryDocument are non-null after construction; the
                // null-conditional operators guard the nested values. All four strings must be
                // non-blank for this to return true.
                if (string.IsNullOrWhiteSpace(DiscoveryDocument?.AuthorizationEndpoint) || string.IsNullOrWhiteSpace(DiscoveryDocument.TokenEndpoint)
                    || string.IsNullOrWhiteSpace(Settings.ClientSettings?.Id) || string.IsNullOrWhiteSpace(Settings.ClientSettings.Secret))
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Processes the response from the client-agent.
        /// </summary>
        /// <param name="response">The string representation of the JSON-formatted <see cref="AthenaWebViewResult"/> object.</param>
        /// <remarks>
        /// An <see cref="AthenaOidcResult"/> response is always expected. The <see cref="AthenaOidcResult.AuthenticationResult"/> is set to indicate 
        /// if the authentication was a success or not.
        /// </remarks>
        public async Task<AthenaOidcResult> ProcessWebViewResponse(string response)
        {
            // The pipeline runs in a fixed order: deserialize the web view result, redeem the
            // code, validate the ID token, resolve the user via a Graph API, then verify the
            // account. Each step stops the pipeline on failure.
            if (string.IsNullOrWhiteSpace(response))
            {
                CloudFormsTracer.Tracer.WriteError("[AthenaOidcManager.ProcessWebViewResponse] No response to process?");
                return new AthenaOidcResult() { AuthenticationResult = new AuthenticationResult() { AuthenticationStatus = AuthenticationStatus.InternalError } };
            }

            // FromWebViewResult may yield null, which the null-conditional on Code treats the same
            // as a missing code or redirect URL.
            var result = AthenaWebViewResult.FromWebViewResult(response);
            if (string.IsNullOrWhiteSpace(result?.Code) || String.IsNullOrWhiteSpace(result.RedirectUrl))
            {
                CloudFormsTracer.Tracer.WriteError(
                    "[AthenaOidcManager.ProcessWebViewResponse] Failed to retrieve or de-serialize the web view result.");
                return new AthenaOidcResult() { AuthenticationResult = new AuthenticationResult() { AuthenticationStatus = AuthenticationStatus.InternalError } };
            }

            // new Uri throws for a relative or malformed RedirectUrl. No try block covers this
            // call, so such an exception reaches the caller.
            AthenaToken token = await GetTokenFromCode(result.Code, new Uri(result.RedirectUrl)).ConfigureAwait(false);
            // When the code cannot be redeemed, this returns null rather than an AthenaOidcResult,
            // so callers must check for null as well as the status.
            if (token == null)
            {
                CloudFormsTracer.Tracer.WriteError("[AthenaOidcManager.ProcessWebViewResponse] Failed to redeem code for token");
                return null;
            }

            ClaimsPrincipal validatedIdToken;
            // A null principal and an exception from validation both map to InternalError. Only a
            // validated ID token lets the flow go on to look up the user.
            try
            {
                validatedIdToken = this.ValidateIdToken(token.IdToken);
                if (validatedIdToken == null)
                {
                    return new AthenaOidcResult() { AuthenticationResult = new AuthenticationResult() { AuthenticationStatus = AuthenticationStatus.InternalError } };
                }
            }
            catch (Exception exception)
            {
                CloudFormsTracer.Tracer.WriteError("[AthenaOidcManager.ProcessWebViewResponse] Validate ID Token failed, error was: {0}.", exception);
                return new AthenaOidcResult() { AuthenticationResult = new AuthenticationResult() { AuthenticationStatus = AuthenticationStatus.InternalError } };
            }

            // The user is looked up with the redeemed access token through the user-info and Graph
            // clients, not from the ID token's claims.
            ExtendedUserInfo userInfo = await ResolveUser(token);
            // Failing to resolve the user gives a Failed status, unlike the InternalError used for
            // missing input or an invalid token.
            if (userInfo == null)
            {
                CloudFormsTracer.Tracer.WriteError("[AthenaOidcManager.ProcessWebViewResponse] Failed to resolve the user.");
                return new AthenaOidcResult() { AuthenticationResult = new AuthenticationResult { AuthenticationStatus = AuthenticationStatus.Failed } };
            }

            // The account is checked by the UPN that the Graph lookup returned. A null result is
            // treated as an internal error rather than a rejection.
            AuthenticationResult accountVerificationResult = this.IdentityService.VerifyAccountByUpn(userInfo.UserPrincipalName);
            if (accountVerificationResult == null)
            {
                CloudFormsTracer.Tracer.WriteError("[AthenaOidcManager.ProcessWebViewResponse] No authentication result returned by account verification.");
                return new AthenaOidcResult() { AuthenticationResult = new AuthenticationResult() { AuthenticationStatus = AuthenticationStatus.InternalError } };
            }

            // The name prefers the validated token's identity name and falls back to the
            // verification result's UserIdentity. For example, if Identity.Name is blank,
            // UserIdentity is used. It is computed before the success check so a failed result can
            // still report who tried to sign in.
            var username = !String.IsNullOrWhiteSpace(validatedIdToken.Identity?.Name)
                ? validatedIdToken.Identity.Name
                : accountVerificationResult.UserInfo?.UserIdentity;

            // When verification fails, the principal and tokens are left out and only the
            // verification result and name are returned.
            if (!accountVerificationResult.IsSuccess())
            {
                CloudFormsTracer.Tracer.WriteError("[AthenaOidcManager.ProcessWebViewResponse] Account verification failed.");
                return new AthenaOidcResult() { AuthenticationResult = accountVerificationResult, Name = username };
            }

            // Only this success path carries the validated principal and the redeemed tokens back
            // to the caller.
            return new AthenaOidcResult { AuthenticationResult = accountVerificationResult, Principal = validatedIdToken, Token = token, Name = username };
        }

        /// <summary>
        /// Validates the identity token by fetching the signing keys from the <see cref="DiscoveryDocument"/> and validating it.
        /// </summary>
        /// <param name="idToken">The identity token.</param>
        /// <returns>A validated identity token or null.</returns>
        ClaimsPrincipal ValidateIdToken(string idToken)
        {
            // Each check below logs and returns null on failure, so the caller sees null for every
            // rejected token.
            if (string.IsNullOrWhiteSpace(idToken))
            {
                CloudFormsTracer.Tracer.WriteError("[AthenaOidcManager.ValidateIdToken] An id_token was not found.");
                return null;
            }

            // A compact signed JWT has exactly three dot-separated parts: header, payload and
            // signature. An encrypted JWE has five parts, so it is rejected here.
            var jwtTokenParts = idToken.Split('.');
            if (jwtTokenParts.Length != 3)
            {
                CloudFormsTracer.Tracer.WriteError("[AthenaOidcManager.ValidateIdToken] Only signed id tokens accepted.");
                return null;
            }

            // The header segment is base64url-decoded, read as UTF-8 text through Encoder, and
            // parsed as JSON. Any algorithm other than RS256 is refused.
            JwtHeader jwtHeader = JwtHeader.FromJson(Encoder.GetString(jwtTokenParts[0].FromWebsafeBase64()));
            if (!jwtHeader.IsAlgorithmRs256)
            {
                CloudFormsTracer.Tracer.WriteError("[AthenaOidcManager.ValidateIdToken] Only RS256 signatures currently supported.");
                return null;
            }

            // The decoded header selects a certificate chain from the loaded key set. An empty or
            // missing chain rejects the token before any signature work.
            var x509CChain = Keys.FindCertificateChainForJwt(jwtHeader);
            if (x509CChain == null || x509CChain.Count == 0)
            {
                CloudFormsTracer.Tracer.WriteError("[AthenaOidcManager.ValidateIdToken] No appropriate signing key found in the discovery document.");
                return null;
            }

            // The token must also pass VerifyAuthDomain before the signature is checked.
            if (!VerifyAuthDomain(idToken))
            {
                CloudFormsTracer.Tracer.WriteError("[AthenaOidcManager.ValidateIdToken] AuthDomain verification failed!");
                return null;
            }

            try
            {
                // The validator receives the discovery issuer, the configured client id and the
                // first certificate of the chain. Any exception it throws is logged and turned
                // into null.
                return this.TokenValidator.Validate(idToken, DiscoveryDocument.Issuer, Settings.ClientSettings.Id, x509CChain[0]);
            }
            catch (Exception exception)
            {
                CloudFormsTracer.Tracer.WriteError("[AthenaOidcManager.ValidateIdToken] Validation failed, the error was: {0}", exception);
                return null;
            }
        }

        /// <summary>
        /// Returns true when the JWT is non-blank and GetOidcIdToken produces a non-null token. A
        /// null token or any exception from parsing gives false after logging.
        /// </summary>
        bool VerifyAuthDomain(string jwt)
        {
            if (String.IsNullOrWhiteSpace(jwt))
            {
                CloudFormsTracer.Tracer.WriteError("[AthenaOidcManager.VerifyAuthDomain] The supplied JWT was empty");
                return false;
            }

            try
            {
                OidcIdToken oidcIdToken = jwt.GetOidcIdToken();
                if (oidcIdToken == null)
                {
                    CloudFormsTracer.Tracer.WriteError("[AthenaOidcManager.VerifyAuthDomain] Failed to obtain the OIDC ID Token");
                    return false;
                }

                return true;
            }
            catch (Exception exception)
            {
                CloudFormsTracer.Tracer.WriteError(String.Format("[AthenaOidcManager.VerifyAuthDomain] Failed, the error was {0}", exception));
                return false;
            }
        }


        /// <summary>
        /// Calls the user-info client with the access token and picks, ignoring case, the last
        /// profile whose provider is "azuread". For example, profiles [azuread A, other B, AzureAD
        /// C] yield C. It returns null when no client is registered, the client returns null, there
        /// are no profiles, or none match.
        /// </summary>
        static async Task<AthenaProfile> GetAthenaProfile(AthenaToken token)
        {
            if (token == null)
            {
                CloudFormsTracer.Tracer.WriteError("[GetAthenaProfile] No Athena token was provided.");
                return null;
            }

            IAthenaUserInfoClientAsync athenaUserInfoClient = ServiceLocation.GetInstanceOrDefault<IAthenaUserInfoClientAsync>();
            if (athenaUserInfoClient == null)
            {
                CloudFormsTracer.Tracer.WriteError("[GetAthenaProfile] An instance of IAthenaUserInfoClientAsync could not be found.");
                return null;
            }

            AthenaUserInfo athenaUserInfo = await athenaUserInfoClient.GetAthenaUserInfo(token.AccessToken).ConfigureAwait(continueOnCapturedContext: false);
            if (athenaUserInfo == null)
            {
                CloudFormsTracer.Tracer.WriteWarning("[GetAthenaProfile] The Athena UserInfo Client returned null.");
                return null;
            }

            if (athenaUserInfo.Profiles != null && athenaUserInfo.Profiles.Count > 0)
            {
                return
                    athenaUserInfo.Profiles.LastOrDefault(
                        p => "azuread".Equals(p.Provider, StringComparison.OrdinalIgnoreCase));
            }

            CloudFormsTracer.Tracer.WriteWarning("[GetAthenaProfile] The Athena UserInfo Client did not return any profiles.");
            return null;
        }

        /// <summary>
        /// Looks up the user by object id on Microsoft Graph and builds an ExtendedUserInfo whose
        /// UserIdentity is the user-name part split off by ValidateUpnAccount. DirectoryAttributes
        /// always holds userPrincipalName; displayName, mail and mobile are added only when
        /// non-blank. Missing input, no registered client, a Graph error or a UPN that
        /// ValidateUpnAccount rejects all give null.
        /// </summary>
        static async Task<ExtendedUserInfo> MsGraphVerifyUser(string userOid, string accessToken)
        {
            CloudFormsTracer.Tracer.WriteVerbose("[MsGraphVerifyUser] Microsoft Graph API being used to verify the user");

            if (string.IsNullOrWhiteSpace(userOid))
            {
                CloudFormsTracer.Tracer.WriteError("[MsGraphVerifyProfile] No Azure Active Directory objectID provided.");
                return null;
            }

            if (string.IsNullOrWhiteSpace(accessToken))
            {
                CloudFormsTracer.Tracer.WriteError("[MsGraphVerifyProfile] No Microsoft Graph access token provided.");
                return null;
            }

            IGraphUserClientAsync graphUserApiClient = ServiceLocation.GetInstanceOrDefault<IGraphUserClientAsync>();
            if (graphUserApiClient == null)
            {
                CloudFormsTracer.Tracer.WriteError("[MsGraphVerifyProfile] An instance of IGraphUserClientAsync could not be found.");
                return null;
            }

            // The same IGraphUserClientAsync type serves both Graph variants; this path calls
            // GetUser with only the object id and token.
            var graphUser = await graphUserApiClient.GetUser(userOid, accessToken).ConfigureAwait(continueOnCapturedContext: false);
            if (graphUser.HasError)
            {
                CloudFormsTracer.Tracer.WriteError("[MsGraphVerifyProfile] The Graph API call returned the error: {0}", graphUser.HasError ? graphUser.Error.Message : "<unknown>");
                return null;
            }

            try
            {
                string userName, userDomain;
                // ValidateUpnAccount signals an invalid UPN by throwing, which the catch below
                // turns into null.
                UserInfo.ValidateUpnAccount(graphUser.Upn, out userName, out userDomain);
                CloudFormsTracer.Tracer.WriteVerbose("[MsGraphVerifyProfile] The  account: {0} is a valid UPN", graphUser.Upn);

                var userInfo = new ExtendedUserInfo
                {
                    UserIdentity = userName,
                    DirectoryAttributes = new Dictionary<String, string>
                        {
                            {"userPrincipalName", graphUser.Upn}
                        }
                };
                if (!string.IsNullOrWhiteSpace(graphUser.DisplayName))
                {
                    userInfo.DirectoryAttributes.Add("displayName", graphUser.DisplayName);
                }
                if (!string.IsNullOrWhiteSpace(graphUser.Email))
                {
                    userInfo.DirectoryAttributes.Add("mail", graphUser.Email);
                }
                if (!string.IsNullOrWhiteSpace(graphUser.MobilePhone))
                {
                    userInfo.DirectoryAttributes.Add("mobile", graphUser.MobilePhone);
                }

                return userInfo;
            }
            catch (Exception exception)
            {
                // Something is not right with the UPN or email (not isAlphaNumeric etc).
                CloudFormsTracer.Tracer.WriteError("[MsGraphVerifyProfile] The UPN [{0}] returned from the Graph API is invalid. The error was: {1}", graphUser.Upn, exception);
                return null;
            }
        }

        /// <summary>
        /// Works like MsGraphVerifyUser but through the Azure AD Graph API, and it also requires a
        /// tenant id. It additionally copies the user's SecurityId into UserSecurityIdentifier. The
        /// same attribute keys are filled under the same non-blank rules.
        /// </summary>
        static async Task<ExtendedUserInfo> AzureAdGraphVerifyUser(string userOid, string tenantId, string accessToken)
        {
            CloudFormsTracer.Tracer.WriteVerbose("[AzureAdGraphVerifyUser] Azure AD Graph API being used to verify the user");

            if (string.IsNullOrWhiteSpace(userOid))
            {
                CloudFormsTracer.Tracer.WriteError("[AzureAdVerifyProfile] No Azure Active Directory objectID provided.");
                return null;
            }

            if (string.IsNullOrWhiteSpace(tenantId))
            {
                CloudFormsTracer.Tracer.WriteError("[AzureAdVerifyProfile] No Azure Active Directory tenantID provided.");
                return null;
            }

            if (string.IsNullOrWhiteSpace(accessToken))
            {
                CloudFormsTracer.Tracer.WriteError("[AzureAdVerifyProfile] No Microsoft Graph access token provided.");
                return null;
            }

            IGraphUserClientAsync graphUserApiClient = ServiceLocation.GetInstanceOrDefault<IGraphUserClientAsync>();
            if (graphUserApiClient == null)
            {
                CloudFormsTracer.Tracer.WriteError("[ResolveUser] An instance of IGraphUserClientAsync could not be found.");
                return null;
            }

            // AdGetUser is scoped by tenant id as well as object id. The error text is logged only
            // when HasErrorMessage is set.
            var graphUser = await graphUserApiClient.AdGetUser(userOid, tenantId, accessToken).ConfigureAwait(continueOnCapturedContext: false);
            if (graphUser.HasError)
            {
                CloudFormsTracer.Tracer.WriteError("[AzureAdGraphVerifyProfile] The Azure AD Graph API call returned the error: {0}", graphUser.HasErrorMessage ? graphUser.Error.Message.Value : "<unknown>");
                return null;
            }

            try
            {
                string userName, userDomain;
                UserInfo.ValidateUpnAccount(graphUser.Upn, out userName, out userDomain);
                CloudFormsTracer.Tracer.WriteVerbose("[AzureAdGraphVerifyProfile] The  account: {0} is a valid UPN", graphUser.Upn);

                var userInfo = new ExtendedUserInfo
                {
                    UserIdentity = userName,
                    UserSecurityIdentifier = graphUser.SecurityId,
                    DirectoryAttributes = new Dictionary<String, string>
                        {
                            {"userPrincipalName", graphUser.Upn}
                        }
                };
                if (!string.IsNullOrWhiteSpace(graphUser.DisplayName))
                {
                    userInfo.DirectoryAttributes.Add("displayName", graphUser.DisplayName);
                }
                if (!string.IsNullOrWhiteSpace(graphUser.Email))
                {
                    userInfo.DirectoryAttributes.Add("mail", graphUser.Email);
                }
                if (!string.IsNullOrWhiteSpace(graphUser.MobilePhone))
                {
                    userInfo.DirectoryAttributes.Add("mobile", graphUser.MobilePhone);
                }

                return userInfo;
            }
            catch (Exception exception)
            {
                // Something is not right with the UPN or email (not isAlphaNumeric etc).
                CloudFormsTracer.Tracer.WriteError("[AzureAdGraphVerifyProfile] The UPN [{0}] returned from the Azure AD Graph API is invalid. The error was: {1}", graphUser.Upn, exception);
                return null;
            }
        }

        /// <summary>
        /// Chooses a Graph lookup from the shape of the profile. A profile whose ExternalToken has
        /// ResourceTokens uses the Microsoft Graph resource token if present, otherwise the Azure
        /// AD Graph one. A profile whose ExternalToken has no ResourceTokens sends that token's own
        /// access token to Microsoft Graph.
        /// </summary>
        static async Task<ExtendedUserInfo> ResolveUser(AthenaToken token)
        {
            if (token == null)
            {
                CloudFormsTracer.Tracer.WriteError("[ResolveUser] No Athena token was provided.");
                return null;
            }

            AthenaProfile athenaProfile = await GetAthenaProfile(token).ConfigureAwait(continueOnCapturedContext: false);
            
            if (athenaProfile != null)
            {
                // Once ResourceTokens is present, a missing resource token ends in null; the plain
                // ExternalToken path below is not tried.
                if (athenaProfile.ExternalToken?.ResourceTokens != null)
                {
                    CloudFormsTracer.Tracer.WriteVerbose("[ResolveUser] Version 2 of the Athena Profile being used.");

                    // Microsoft Graph is tried first, so when both resource tokens exist the Azure
                    // AD Graph one is never used.
                    var msGraphResourceToken = athenaProfile.ExternalToken.MsGraphResourceToken();
                    if (msGraphResourceToken != null)
                    {
                        return
                           await
                               MsGraphVerifyUser(athenaProfile.ExternalToken.ObjectId, msGraphResourceToken.AccessToken)
                                .ConfigureAwait(continueOnCapturedContext: false);
                    }

                    var azureAdResourceToken = athenaProfile.ExternalToken.AzureAdGraphResourceToken();
                    if (azureAdResourceToken != null)
                    {

                        return
                           await
                               AzureAdGraphVerifyUser(athenaProfile.ExternalToken.ObjectId, athenaProfile.ExternalToken.TenantId, azureAdResourceToken.AccessToken)
                                .ConfigureAwait(continueOnCapturedContext: false);
                    }

                    CloudFormsTracer.Tracer.WriteError("[ResolveUser] No Resource access token was found.");
                    return null;
                }

                // Must be the V1 profile.
                if (athenaProfile.ExternalToken != null)
                {
                    return
                        await
                            MsGraphVerifyUser(athenaProfile.ExternalToken.ObjectId, athenaProfile.ExternalToken.AccessToken)
                            .ConfigureAwait(continueOnCapturedContext: false);
                }
            }

            // This is also reached when a profile was found but has no ExternalToken, so the
            // logged message covers both cases.
            CloudFormsTracer.Tracer.WriteError("[ResolveUser] No Athena profile was found.");
            return null;
        }

        /// <summary>
        ///     The default encoding.
        /// </summary>
        public static readonly Encoding Encoder = new UTF8Encoding();
    }
}
