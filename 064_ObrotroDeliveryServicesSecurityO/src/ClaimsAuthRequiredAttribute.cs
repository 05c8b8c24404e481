namespace Obrotro.DeliveryServices.Security.ObneZo
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Net;
    using System.Web;
    using System.Web.Mvc;
    using System.Web.Routing;

    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.Security.Claims;
    using Obrotro.DeliveryServices.Security.Claims.Interfaces;
    using Obrotro.DeliveryServices.Security.Claims.Specializations;
    using Obrotro.DeliveryServices.Security.ObneZo.Helpers;
    using Obrotro.DeliveryServices.Security.Tokens.Exceptions;
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
    using Obrotro.DeliveryServices.Web.Route;
    using Obrotro.DeliveryServices.Web.Route.Configuration;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    /// <summary>
    /// Filter attribute to add basic authentication (HTTP 401 status is returned 
    ///     to the client when filter conditions are not met)
    /// </summary>
    [SuppressMessage(
        "Microsoft.Naming",
        "CA1722:IdentifiersShouldNotHaveIncorrectPrefix",
        MessageId = "NotTrusted",
        Justification = "Required as this is the string that is used by the calling code")]
    [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    public class ClaimsAuthRequiredAttribute : ActionFilterAttribute
    {
        /// <summary>
        /// The name of the WWW-Authenticate header
        /// </summary>
        public static readonly string AuthenticateHeaderName = "WWW-Authenticate";

        /// <summary>
        /// The name of the Authorization header
        /// </summary>
        public static readonly string AuthorizationHeaderName = "Authorization";

        /// <summary>
        /// The tracer for this class
        /// </summary>
        private static readonly Tracer Tracer = ObneZoTracer.Tracer;

        /// <summary>
        /// the name of the auth scheme
        /// </summary>
        public static readonly string ObneZoSchemeName = "ObneZo";

        /// <summary>
        /// The length of the auth scheme
        /// </summary>
        private static readonly int ObneZoSchemeNameLength = ObneZoSchemeName.Length;

        /// <summary>
        /// The key to access the ClaimsPrincipal in the HttpContext so that it can be accessed by Controller
        /// </summary>
        public static readonly string ClaimsPrincipalItemName = "Obrotro.DeliveryServices.CurrentClaimsPrincipal";

        /// <summary>
        /// Default Route data key name for the token manager.
        /// </summary>
        public static readonly string DefaultTokenManagerKey = "TokenManager";

        /// <summary>
        /// Default Route data key name for the token service.
        /// </summary>
        public static readonly string DefaultTokenServiceIdKey = "TokenServiceId";

        /// <summary>
        /// Default Route data key name for the service root hint.
        /// </summary>
        public static readonly string DefaultServiceRootHintKey = "ServiceRootHint";

        /// <summary>
        /// Default Route data key name for the expected token template.
        /// </summary>
        public static readonly string DefaultRequiredTokenTemplateKey = "ReqTokenTemplate";

        /// <summary>
        /// ObneZo returned(and expected if a token is found) - but It was invalid
        /// </summary>
        public const string InvalidTokenReason = "invalidtoken";

        /// <summary>
        /// ObneZo returned(and expected if a token is found) - but it has expired
        /// </summary>
        public const string ExpiredReason = "expired";

        /// <summary>
        /// ObneZo returned(and expected if a token is found) - but it is not valid for the service used
        /// </summary>
        public const string NotForThisServiceReason = "notforthisservice";

        /// <summary>
        /// ObneZo returned(and expected if a token is found) - but the issuer is not trusted
        /// </summary>
        public const string NotTrustedReason = "nottrusted";


        /// <summary>
        /// ObneZo returned(and expected if a token is found) - but the signature was not verified
        /// </summary>
        public const string TokenSignatureNotVerifiedReason = "tokenSignatureNotVerified";

        /// <summary>
        /// ObneZo returned(and expected if there is no token) -  no token found
        /// </summary>
        public const string NoTokenReason = "notoken";


        /// <summary>
        /// ObneZo returned - the password claim was not found
        /// </summary>
        public const string PasswordClaimNotFoundReason = "passwordClaimNotFound";

        /// <summary>
        /// ObneZo returned - the account was rejected
        /// </summary>
        public const string BadAccountReason = "badaccount";


        /// <summary>
        /// ObneZo returned - the password was rejected
        /// </summary>
        public const string BadPasswordReason = "badpassword";

        
        /// <summary>
        /// ObneZo returned(and expected if a token is found) - but the audience was invalid
        /// </summary>
        public const string InvalidAudienceReason = "invalidAudience";

        /// <summary>
        /// ObneZo returned(and expected if a token is found) - but the token required a claim not
        /// in the required claim list 
        /// </summary>
        public const string WrongClaims = "wrongclaims";

        /// <summary>
        /// ObneZo returned(and expected if a token is found) - but the token did not have a "hasRights" 
        /// claim with RequiredRights as  a right
        /// </summary>
        public const string InsufficientRights = "insufficientRights";

        /// <summary>
        /// ObneZo returned(and expected if a cloud token is found) - but the user must be forced to reauth
        /// </summary>
        public const string GatewayClaimsInconsistentReason = "gatewayclaimsinconsistent";

        /// <summary>
        /// This is the list of claim types that are required
        /// </summary>
        private readonly IList<string> claimTypes;

        /// <summary>
        /// The route data token manager key.
        /// </summary>
        private string tokenManagerKey;

        /// <summary>
        /// The route data token service id key.
        /// </summary>
        private string tokenServiceIdKey;

        /// <summary>
        /// The route data token service hint key
        /// </summary>
        private string serviceRootHintKey;

        /// <summary>
        /// The route data expected token template key.
        /// </summary>
        private string reqTokenTemplateKey;

        /// <summary>
        /// Initializes a new instance of the <see cref="ClaimsAuthRequiredAttribute"/> class.
        /// </summary>
        /// <param name="requiredClaimTypes">
        /// The required claim types.
        /// </param>
        public ClaimsAuthRequiredAttribute(params string[] requiredClaimTypes)
        {
            // A null params array becomes an empty list, which disables the claim type check.
            // Distinct drops duplicates and keeps the first-seen order, and that order matters to
            // SequenceEqual in Equals.
            this.claimTypes = (requiredClaimTypes ?? new string[0]).Distinct().ToList();
        }

        /// <summary>
        /// Gets or sets the name of the route data token manager key.
        /// </summary>
        /// <remarks>
        /// Defaults to <see cref="DefaultTokenManagerKey"/>.
        /// </remarks>
        public string TokenManagerKey
        {
            get
            {
                // Null or empty falls back to the default. The raw field is kept, so Equals treats
                // an explicit "TokenManager" and an unset key as different.
                return String.IsNullOrEmpty(this.tokenManagerKey) ? DefaultTokenManagerKey : this.tokenManagerKey;
            }
            set
            {
                this.tokenManagerKey = value;
            }
        }

        /// <summary>
        /// Gets or sets the name of the route data token service id key.
        /// </summary>
        /// <remarks>
        /// Defaults to <see cref="DefaultTokenServiceIdKey"/>.
        /// </remarks>
        public string TokenServiceIdKey
        {
            get
            {
                return String.IsNullOrEmpty(this.tokenServiceIdKey) ? DefaultTokenServiceIdKey : this.tokenServiceIdKey;
            }
            set
            {
                this.tokenServiceIdKey = value;
            }
        }

        /// <summary>
        /// Gets or sets the name of the service root authority for the path to fetch a token for the service
        /// </summary>
        /// <remarks>
        /// Defaults to DefaultServiceRootHintKey.
        /// Although earlier the path was constructed using the routedata(hypothesis being that we are at the action being served),
        /// but due to the adoption of url redirections, the hypothesis is broken
        /// To fix, we store the website virtual path as a routedata to reconstruct the pathto the token service
        /// </remarks>
        public string ServiceRootHintKey
        {
            get
            {
                return String.IsNullOrEmpty(this.serviceRootHintKey) ? DefaultServiceRootHintKey : this.serviceRootHintKey;
            }
            set
            {
                this.serviceRootHintKey = value;
            }
        }


        /// <summary>
        /// Gets or sets the name of the expected token template route data token key.
        /// </summary>
        /// <remarks>
        /// Defaults to <see cref="DefaultRequiredTokenTemplateKey"/>.
        /// </remarks>
        public string ReqTokenTemplateKey
        {
            get
            {
                return String.IsNullOrEmpty(this.reqTokenTemplateKey) ? DefaultRequiredTokenTemplateKey : this.reqTokenTemplateKey;
            }
            set
            {
                this.reqTokenTemplateKey = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether all [claim types] need to
        /// be true or if only one is required.
        /// </summary>
        public bool RequireAllClaimTypes { get; set; }

        /// <summary>
        /// Gets or sets the required right.
        /// </summary>
        public string RequiredRight { get; set; }

        /// <summary>
        /// Authenticates the request before the action executes.
        /// </summary>
        /// <param name="filterContext">
        /// The filter context.
        /// </param>
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            // A principal already set on the controller skips header parsing entirely. A failing
            // claim or right check then gives 403 Forbidden, not a sign-in challenge.
            IClaimsPrincipal principal = GetExistingClaimsPrincipal(filterContext);
            if (principal != null)
            {
                Tracer.WriteInformation("[ClaimsAuthRequiredAttribute] Already authenticated, checking claims...");


                if (!CheckRequiredClaimTypes(principal) || !CheckRequiredRight(principal))
                {

                    Tracer.WriteWarning("[ClaimsAuthRequiredAttribute] Existing claims principal is missing a required claim, access forbidden.");
                    filterContext.Result = new HttpStatusCodeResult(HttpStatusCode.Forbidden);
                }

                // Leaving Result unset lets the action run.
                return;
            }

            // Must run before GetAuthConsumer is used below. It also rejects a missing
            // HttpContext, request, headers or application, and missing route data when the
            // service id has to come from the route.
            if (!IsPossibleToAuthenticate(filterContext))
            {
                Tracer.WriteError("[ClaimsAuthRequiredAttribute] Not possible to authenticate. Filter context invalid, or no token manager");
                filterContext.Result = new NotPossibleToAuthenticateActionResult();
                return;
            }

            IObneZoConsumer authConsumer = GetAuthConsumer(filterContext);
            try
            { 

                ITokenManager manager = authConsumer.TokenManager;
                ITokenService tokenService = authConsumer.TokenService; 
                // A token service already set on the consumer is used as is, and route data is not
                // consulted for the id.
                if (tokenService == null)
                {
                    // The cloud customer's service id wins over the route data.
                    // GetCloudTokenServiceId turns an empty id into null so that the ?? falls
                    // through to the route.
                    string tokenServiceId = this.GetCloudTokenServiceId() ?? this.GetTokenServiceIdFromRoute(filterContext.RouteData.DataTokens);
                    tokenService = this.GetTokenService(manager, tokenServiceId);
                }


                string header = filterContext.HttpContext.Request.Headers[AuthorizationHeaderName];

                // Contains is ordinal and case-sensitive and matches anywhere in the header.
                // "Basic x, ObneZo y" passes, while a header with only another scheme gets a
                // notoken challenge.
                if (string.IsNullOrEmpty(header) || !header.Contains(ObneZoSchemeName))
                {
                    // Guarded so the message is only formatted when information tracing is on. An
                    // absent or empty header is never logged.
                    if (Tracer.TraceInfo && !String.IsNullOrEmpty(header))
                    {
                        Tracer.WriteInformation("Non {0} authorization header found\r\n\t{1}", ObneZoSchemeName, header);
                    }
                    filterContext.Result = this.CreateIssueChallengeResult(filterContext, tokenService, NoTokenReason);
                    return;
                }

                string invalidReason;

                try
                {
                    IToken token = DecodeAuthorizeHeader(header, tokenService);
                    if (token != null && token.IsValid())
                    {
                        // Claim types are checked before the right, so a token failing both is
                        // reported as wrongclaims.
                        if (!CheckRequiredClaimTypes(token.Principal))
                        {
                            filterContext.Result = CreateIssueChallengeResult(filterContext, tokenService, WrongClaims);

                            return;
                        }
                        if (!CheckRequiredRight(token.Principal))
                        {
                            filterContext.Result = CreateIssueChallengeResult(filterContext, tokenService, InsufficientRights);

                            return;
                        }
                        // The consumer is populated only after both checks pass. A rejected token
                        // leaves it untouched.
                        authConsumer.AuthenticationToken = token;
                        authConsumer.ClaimsPrincipal = token.Principal;
                        authConsumer.TokenService = tokenService;

                        // Controllers can also read the principal from HttpContext.Items under
                        // ClaimsPrincipalItemName. Add throws if the key is already present.
                        filterContext.HttpContext.Items.Add(ClaimsPrincipalItemName, token.Principal);
                        return;
                    }

                    // Reached when the header held no token string after the scheme, or when the
                    // token decoded but IsValid returned false.
                    invalidReason = InvalidTokenReason;
                    if (token == null)
                    {
                        Tracer.WriteWarning("[ClaimsAuthRequiredAttribute] Could not decode authorization header.");
                    }
                    else
                    {
                        Tracer.WriteWarning("[ClaimsAuthRequiredAttribute] Token.IsValid returned false.");
                    }
                }
                catch (ExpiredException)
                {
                    Tracer.WriteWarning("[ClaimsAuthRequiredAttribute] Token expired.");
                    invalidReason = ExpiredReason;
                }
                catch (NotForServiceException)
                {
                    Tracer.WriteWarning("[ClaimsAuthRequiredAttribute] Token not for this service.");
                    invalidReason = NotForThisServiceReason;
                }
                catch (IssuerNotTrustedException)
                {
                    Tracer.WriteWarning("[ClaimsAuthRequiredAttribute] Token is not trusted.");
                    invalidReason = NotTrustedReason;
                }
                catch (ConfigurationErrorsException e)
                {
                    // Configuration errors are not turned into a challenge. They are rethrown to
                    // the outer catch, which answers with NotPossibleToAuthenticateActionResult
                    // carrying the exception.
                    Tracer.WriteError("[ClaimsAuthRequiredAttribute] Configuration error: {0}", e);
                    throw;
                }
                catch (SignatureNotVerifiedException e)
                {
                    Tracer.WriteError("[ClaimsAuthRequiredAttribute] Signature not verifed: {0}", e);
                    invalidReason = TokenSignatureNotVerifiedReason;
                }
                catch(InvalidAudienceException e)
                {
                    Tracer.WriteError("[ClaimsAuthRequiredAttribute] Invalid Audience: {0}", e);
                    invalidReason = InvalidAudienceReason;
                }
                catch (Exception e)
                {
                    // Must stay after the specific catches. Anything not matched above, including
                    // argument errors from header parsing, is reported as invalidtoken.
                    Tracer.WriteError("[ClaimsAuthRequiredAttribute] Exception: {0}", e);
                    invalidReason = InvalidTokenReason;
                }

                filterContext.Result = this.CreateIssueChallengeResult(filterContext, tokenService, invalidReason);
            }
            catch (Exception e)
            {
                Tracer.WriteError("[ClaimsAuthRequiredAttribute] Not possible to authenticate: Exception\n {0}", e);
                filterContext.Result = new NotPossibleToAuthenticateActionResult(e);
            }
        }

        /// <summary>
        /// Override to add error handling. 
        /// </summary>
        /// <param name="filterContext">
        /// The filter context.
        /// </param>
        /// <remarks>
        /// Handles token errors at the controller, allowing us to consolidate return
        /// code for auth & token failures.
        /// </remarks>
        public override void OnActionExecuted(ActionExecutedContext filterContext)
        {
            // Only acts on an exception the action threw that nothing has handled yet. A
            // successful action is left alone.
            if (filterContext.ExceptionHandled || filterContext.Exception == null)
            {
                return;
            }

            // The token service is looked up again from the cloud customer or route, not taken
            // from the consumer. GetTokenService throws ConfigurationErrorsException when it can't
            // be found.
            ITokenManager manager = GetAuthConsumer(filterContext).TokenManager;
            string tokenServiceId = this.GetCloudTokenServiceId() ?? this.GetTokenServiceIdFromRoute(filterContext.RouteData.DataTokens);

            ITokenService tokenService = this.GetTokenService(manager, tokenServiceId);

            // Without trusted issuers the exception is left unhandled and takes the normal MVC
            // error path.
            if (CollectionUtils.IsNullOrEmpty(tokenService.TrustedIssuers))
            {
                Tracer.WriteVerbose("[ClaimsAuthRequiredAttribute] Not handling exception as no trusted issuer configured");
                return;
            }


            // Each recognised exception becomes a challenge and is marked handled so MVC does not
            // rethrow it. The first matching branch wins, and any other exception stays unhandled.
            Exception ex = filterContext.Exception;
            if(ex is PasswordClaimInvalidException)
            {
                filterContext.Result = CreateIssueChallengeResult(filterContext, tokenService, InvalidTokenReason);
                filterContext.ExceptionHandled = true;
                return;
            }
            if (ex is PasswordNotFoundException)
            {
                filterContext.Result = CreateIssueChallengeResult(filterContext, tokenService, PasswordClaimNotFoundReason);
                filterContext.ExceptionHandled = true;
                return;
            }
            if (ex is BadAccountException)
            {
                filterContext.Result = CreateIssueChallengeResult(filterContext, tokenService, BadAccountReason);
                filterContext.ExceptionHandled = true;
                return;
            }

            if (ex is BadPasswordException)
            {
                filterContext.Result = CreateIssueChallengeResult(filterContext, tokenService, BadPasswordReason);
                filterContext.ExceptionHandled = true;
                return;
            }

            if (ex is InvalidTokenException)
            {
                filterContext.Result = CreateIssueChallengeResult(filterContext, tokenService, InvalidTokenReason);
                filterContext.ExceptionHandled = true;
                return;
            }

            if (ex is GatewayClaimsInconsistentException)
            {
                filterContext.Result = CreateIssueChallengeResult(filterContext, tokenService, GatewayClaimsInconsistentReason);
                filterContext.ExceptionHandled = true;
                return;
            }
        }

        private bool CheckRequiredClaimTypes(IClaimsPrincipal principal)
        {
            // With RequireAllClaimTypes, every listed type must be present; otherwise any one is
            // enough. For types {a, b} and claims {b}, requiring all fails at a, while requiring
            // any succeeds at b.
            if (claimTypes.Count == 0)
            {
                return true;
            }

            ReadOnlyCollection<Claim> claims = principal.Claims;
            foreach (var claimType in claimTypes)
            {
                bool found = Claim.FindFirstClaim(claims, claimType) != null;
                if (!found && RequireAllClaimTypes)
                {
                    Tracer.WriteWarning("[ClaimsAuthRequiredAttribute] Required Claim type '{0}' was not found.", claimType);
                    return false;
                }
                if(found && !RequireAllClaimTypes)
                {
                    return true;
                }
            }

            // The loop ends without returning only if every type was found (all mode) or none was
            // found (any mode).
            if(RequireAllClaimTypes)
            {
                return true; // all required claims were found
            }

            Tracer.WriteWarning("[ClaimsAuthRequiredAttribute] None of the required Claim types were found.");
            return false;
        }

        private bool CheckRequiredRight(IClaimsPrincipal principal)
        {
            // A null or empty RequiredRight disables the right check.
            if (string.IsNullOrEmpty(this.RequiredRight))
            {
                return true;
            }

            var hasRightClaims = HasRightsClaim.HasRightsClaims(principal);
            // The right may be in any of the principal's HasRights claims. A principal with no
            // such claims fails.
            return hasRightClaims.Any(hasRightClaim => hasRightClaim.HasRight(this.RequiredRight));
        }

        /// <summary>
        /// Gets the auth consumer.
        /// </summary>
        /// <param name="filterContext">
        /// The filter context.
        /// </param>
        /// <returns>
        /// The <see cref="IObneZoConsumer"/>.
        /// </returns>
        private static IObneZoConsumer GetAuthConsumer(ControllerContext filterContext)
        {
            // Returns null for a null controller. A controller not implementing IObneZoConsumer
            // is traced, and the cast below then throws InvalidCastException.
            if (filterContext.Controller == null)
            {
                Tracer.WriteError("[ClaimsAuthRequiredAttribute] Controller was <null>");
            }
            else if (!(filterContext.Controller is IObneZoConsumer))
            {
                Tracer.WriteError(
                    "[ClaimsAuthRequiredAttribute] The specified Controller: {0} does not implement IObneZoConsumer",
                    filterContext.Controller.GetType().FullName);
            }

            return (IObneZoConsumer)filterContext.Controller;
        }


        /// <summary>
        /// Gets an existing claims principle from the filter context, or <c>null</c> if there is not one
        /// </summary>
        /// <param name="filterContext">
        /// The filter context.
        /// </param>
        /// <returns>
        /// The existing claims principle or <c>null</c> if there is not one.
        /// </returns>
        private static IClaimsPrincipal GetExistingClaimsPrincipal(ActionExecutingContext filterContext)
        {
            if (filterContext == null)
            {
                throw new ArgumentNullException("filterContext");
            }

            var consumer = filterContext.Controller as IObneZoConsumer;
            return consumer == null ? null : consumer.ClaimsPrincipal;
        }

        /// <summary>
        /// The is possible to authenticate.
        /// </summary>
        /// <param name="filterContext">
        /// The filter context.
        /// </param>
        /// <returns>
        /// True if try authenticate is possible.
        /// </returns>
        private static bool IsPossibleToAuthenticate(ActionExecutingContext filterContext)
        {
            if (filterContext == null)
            {
                throw new ArgumentNullException("filterContext");
            }

            if (filterContext.HttpContext == null
                    || filterContext.HttpContext.Request == null
                    || filterContext.HttpContext.Request.Headers == null
                    || filterContext.HttpContext.Application == null)
            {
                // The false result does not depend on tracing; the trace calls only say which part
                // was null. Request and Application are both reported, but Headers only when
                // Request is present.
                if(Tracer.TraceError)
                {
                    if (filterContext.HttpContext == null)
                    {
                        Tracer.WriteError("[ClaimsAuthRequiredAttribute] HttpContext was <null>");
                    }
                    else 
                    {
                        if (filterContext.HttpContext.Request == null)
                        {
                            Tracer.WriteError("[ClaimsAuthRequiredAttribute] HttpContext.Request was <null>");
                        }
                        else if( filterContext.HttpContext.Request.Headers == null)
                        {
                            Tracer.WriteError("[ClaimsAuthRequiredAttribute] HttpContext.Request.Headers was <null>");

                        }
                        if (filterContext.HttpContext.Application == null)
                        {
                            Tracer.WriteError("[ClaimsAuthRequiredAttribute] HttpContext.Applications was <null>");
                        }

                    }
                    
                }
                return false;
            }
            
            IObneZoConsumer authConsumer = GetAuthConsumer(filterContext);
            if (authConsumer == null)
            {
                Tracer.WriteError("[ClaimsAuthRequiredAttribute] Not possible to authenticate. Filter context invalid, or no token manager");
                return false;
            }

            if (authConsumer.TokenService == null)
            {
                // Route data tokens are needed only to look up the service id, which happens only
                // when the consumer has no token service.
                if (filterContext.RouteData == null || filterContext.RouteData.DataTokens == null)
                {
                    if (Tracer.TraceError)
                    {
                        if (filterContext.RouteData == null)
                        {
                            Tracer.WriteError("[ClaimsAuthRequiredAttribute] RouteData was <null>");

                        }
                        else if (filterContext.RouteData.DataTokens == null)
                        {
                            Tracer.WriteError("[ClaimsAuthRequiredAttribute] RouteData.DataTokens was <null>");

                        }
                    }
                    return false;
                }
            }
            
            return true;
        }

        /// <summary>
        /// Creates the issue challenge result.
        /// </summary>
        /// <param name="filterContext">
        /// The filter context.
        /// </param>
        /// <param name="tokenService">
        /// The token service.
        /// </param>
        /// <param name="reason">
        /// The reason.
        /// </param>
        /// <returns>
        /// The ActionResult for issueChallenge
        /// </returns>
        private ActionResult CreateIssueChallengeResult(ActionExecutedContext filterContext, ITokenService tokenService, string reason)
        {
            // This overload serves OnActionExecuted, which has no surrounding try, so a failure in
            // building the challenge becomes NotPossibleToAuthenticateActionResult here instead of
            // escaping.
            try
            {
                return CreateIssueChallengeResult(filterContext.HttpContext, filterContext.RouteData, tokenService, reason);
            }
            catch (Exception e)
            {
                Tracer.WriteError("Not possible to authenticate: Exception\n {0}", e);
                return new NotPossibleToAuthenticateActionResult(e);
            }
        }

        /// <summary>
        /// Creates the issue challenge result.
        /// </summary>
        /// <param name="filterContext">
        /// The filter context.
        /// </param>
        /// <param name="tokenService">
        /// The token service.
        /// </param>
        /// <param name="reason">
        /// The reason.
        /// </param>
        /// <returns>
        /// The ActionResult for issueChallenge
        /// </returns>
        private IssueChallengeActionResult CreateIssueChallengeResult(ActionExecutingContext filterContext, ITokenService tokenService, string reason)
        {
            // Exceptions here propagate; every call from OnActionExecuting sits inside its outer
            // try.
            return CreateIssueChallengeResult(filterContext.HttpContext, filterContext.RouteData, tokenService, reason);
        }

        /// <summary>
        /// Creates the issue challenge result.
        /// </summary>
        /// <param name="httpContext">
        /// The http context.
        /// </param>
        /// <param name="routeData">
        /// The route data.
        /// </param>
        /// <param name="tokenService">
        /// The token service.
        /// </param>
        /// <param name="reason">
        /// The reason.
        /// </param>
        /// <returns>
        /// The IssueChallengeActionResult for issueChallenge
        /// </returns>
        private IssueChallengeActionResult CreateIssueChallengeResult(HttpContextBase httpContext, RouteData routeData, ITokenService tokenService, string reason)
        {
            // Throws ArgumentNullException when the route data tokens are null.
            return new IssueChallengeActionResult(tokenService, this.GetRequiredTokenTemplate(routeData.DataTokens), reason, this.GetServiceRootHint(routeData, httpContext));
        }


        /// <summary>
        /// The get required token template.
        /// </summary>
        /// <param name="dataTokens">
        /// The data tokens.
        /// </param>
        /// <returns>
        /// The required token template.
        /// </returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "dataTokens", Justification = "In fact i do validate it")]
        private string GetRequiredTokenTemplate(RouteValueDictionary dataTokens)
        {
            if (dataTokens == null)
            {
                throw new ArgumentNullException("dataTokens");
            }

            return dataTokens.GetRouteDataObject<string>(this.ReqTokenTemplateKey);
        }

        /// <summary>
        /// The get login service root hint.
        /// </summary>
        /// <param name="routeData">
        /// The route data.
        /// </param>
        /// <param name="httpContext">http context</param>
        /// <returns>
        /// The service root hint.
        /// </returns>
        /// <exception cref="ArgumentNullException"><paramref name="routeData"/> is <c>null</c>.</exception>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "dataTokens", Justification = "Buggy CA warning? - there is explicit validation of dataTokens")]
        public string GetServiceRootHint(RouteData routeData, HttpContextBase httpContext)
        {
            if (routeData == null)
            {
                throw new ArgumentNullException("routeData");
            }

            if (httpContext == null)
            {
                throw new ArgumentNullException("httpContext");
            }

            string path;

            string hint = routeData.DataTokens.GetRouteDataObject<string>(this.ServiceRootHintKey);
            if (string.IsNullOrEmpty(hint))
            {
                // Use other algorithm
                VirtualPathData virtualPathData = RouteTable.Routes.GetVirtualPath(new RequestContext(httpContext, routeData), routeData.Values);
                // With no hint, the path is the outgoing virtual path of the current route values.
                // If no route produces one, the application path is used.
                path = virtualPathData != null ? virtualPathData.VirtualPath : httpContext.Request.ApplicationPath;
            }
            else
            {
                // A hint with or without a leading slash gives the same path. With ApplicationPath
                // "/shop", both "token" and "/token" become "/shop/token".
                if (!hint.StartsWith("/"))
                {
                    hint = string.Format("/{0}", hint);
                }

                // Append the context path on the root
                string contextPath = httpContext.Request.ApplicationPath == "/" ? string.Empty : httpContext.Request.ApplicationPath;

                // Reconstruct the path
                path = contextPath + hint;
            }

            Uri baseUrl;
            // When the host base URL is not an absolute URI, no hint is produced and null is
            // returned.
            if (!Uri.TryCreate(RoutingHelper.GetHostBaseUrl(), UriKind.Absolute, out baseUrl))
            {
                return null;
            }

            Uri url = new Uri(string.Format("{0}{1}{2}{3}{4}", baseUrl.Scheme, Uri.SchemeDelimiter, baseUrl.Host, baseUrl.IsDefaultPort ? string.Empty : string.Format(":{0}", baseUrl.Port), path));

            return url.ToString();
        }

        /// <summary>
        /// Gets the token service.
        /// </summary>
        /// <param name="tokenManager">
        /// The token manager.
        /// </param>
        /// <param name="tokenServiceId">
        /// The token service Id.
        /// </param>
        /// <returns>
        /// The <see cref="ITokenService"/>.
        /// </returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "tokenManager", Justification = "In fact i do validate it")]
        private ITokenService GetTokenService(ITokenManager tokenManager, string tokenServiceId)
        {
            // A null manager is reported against TokenManagerKey, since the manager is expected to
            // come from route data.
            if (tokenManager == null)
            {
                Tracer.WriteError("[ObneZoRequiredAttribute.GetTokenService] Unable to find Token manager in Route data." +
                                  " Token Manager key was: {0}",
                                  TokenManagerKey);
                throw new ConfigurationErrorsException(ObneZoLocaliser.RouteDataTokenManagerKeyNotFound(TokenManagerKey));
            }

            // A missing service id is a configuration error, not a token error, and is not
            // answered with a challenge.
            if (!tokenManager.Services.ContainsKey(tokenServiceId))
            {
                Tracer.WriteError("[ObneZoRequiredAttribute.GetTokenService] The Token manager does not contain the service: {0}", tokenServiceId);
                throw new ConfigurationErrorsException(ObneZoLocaliser.NoTokenServiceFound(tokenServiceId));
            }

            return tokenManager.Services[tokenServiceId];
        }

        private string GetCloudTokenServiceId()
        {
            var cloudCustomer = ServiceLocator.ServiceLocation.GetInstanceOrDefault<ICloudCustomer>();
            string id = cloudCustomer?.TokenServiceId;
            // Empty and null are treated alike, so a registered customer without an id still lets
            // route data decide.
            return string.IsNullOrEmpty(id) ? null : id;
        }

        /// <summary>
        /// Gets the token service id from the route data.
        /// </summary>
        /// <param name="dataTokens">
        /// Route data token values.
        /// </param>
        /// <returns>
        /// The token service id.
        /// </returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "dataTokens", Justification = "In fact i do validate it")]
        private string GetTokenServiceIdFromRoute(RouteValueDictionary dataTokens)
        {
            if (dataTokens == null)
            {
                throw new ArgumentNullException("dataTokens");
            }

            string tokenServiceId = dataTokens.GetRouteDataObject<string>(this.TokenServiceIdKey);

            // A missing or empty id is a configuration error that OnActionExecuting turns into
            // NotPossibleToAuthenticateActionResult.
            if (string.IsNullOrEmpty(tokenServiceId))
            {
                Tracer.WriteError("[ObneZoRequiredAttribute.GetTokenService] Unable to find the Token Service Id in Route data." +
                                  " Token Service Id key was: {0}",
                                  this.TokenServiceIdKey);

                throw new ConfigurationErrorsException(ObneZoLocaliser.RouteDataTokenServiceIdKeyNotFound(TokenServiceIdKey));
            }

            return tokenServiceId;
        }

        /// <summary>
        /// Decodes the authorize header.
        /// </summary>
        /// <param name="authorizeHeader">
        /// The authorize header.
        /// </param>
        /// <param name="tokenService">
        /// The token service.
        /// </param>
        /// <returns>
        /// The <see cref="IToken"/>.
        /// </returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2", Justification = "In fact i do validate it")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "In fact i do validate it")]
        private static IToken DecodeAuthorizeHeader(string authorizeHeader, ITokenService tokenService)
        {
            if (tokenService == null)
            {
                throw new ArgumentNullException("tokenService");
            }

            if (string.IsNullOrEmpty(authorizeHeader))
            {
                throw new ArgumentNullException("authorizeHeader");
            }

            // An empty remainder, as in a header of just "ObneZo", returns null rather than
            // throwing. The caller then answers with an invalidtoken challenge.
            string token = GetTokenString(authorizeHeader);
            if (String.IsNullOrEmpty(token))
            {
                return null;
            }

            // Exceptions thrown while deserializing propagate to OnActionExecuting, which maps
            // each known exception type to a challenge reason.
            return tokenService.Deserialize(token);
        }

        /// <summary>
        /// Extracts the token string from the authorize header.
        /// </summary>
        /// <param name="authorizeHeader">
        /// The Authorize Header
        /// </param>
        /// <exception cref="ArgumentNullException">Thrown if the parameter is <c>null</c>.</exception>
        /// <exception cref="ArgumentException">Thrown if the header is shorter than the scheme name.</exception>
        /// <returns>
        /// The token string
        /// </returns>
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.String.Substring(System.Int32)", Justification = "Is OK to do this")]
        private static string GetTokenString(string authorizeHeader)
        {
            if (string.IsNullOrEmpty(authorizeHeader))
            {
                throw new ArgumentNullException("authorizeHeader");
            }

            if (authorizeHeader.Length < ObneZoSchemeNameLength)
            {
                throw new ArgumentException(Properties.Resources.HeaderInvalid);
            }

            string result = authorizeHeader;

            // check for the scheme- it should be the first scheme
            if (!result.StartsWith(ObneZoSchemeName))
            {
                // could be a multi header request, or valid header but trim off alternative schemes (this could return the wrong header
                // if there is another scheme that matches our scheme name such as Obrotro or ObneZo
                int headerIndex = result.IndexOf(ObneZoSchemeName, StringComparison.Ordinal);
                // The caller only gets here after a Contains check on the scheme name, so
                // headerIndex is never -1 on that path.
                result = result.Substring(headerIndex).Trim();
            }

            // Strips the scheme name and surrounding spaces. For the header "Basic xyz, ObneZo
            // abc, ObneZo def", the step above cuts it to "ObneZo abc, ObneZo def", and this
            // line leaves "abc, ObneZo def".
            result = result.Substring(ObneZoSchemeNameLength).Trim();

            // the next char should be a comma
            int comma = result.IndexOf(',');
            // Only the first token of an aggregated header is used, so the example above yields
            // "abc". The test is greater than zero, so a comma at index 0 does not split the
            // string and the whole remainder is returned.
            if (comma > 0)
            {
                // aggregated header, we only need the first one
                return result.Substring(0, comma);
            }

            return result;
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current 
        /// object.
        /// </summary>
        /// <returns>
        /// true if the specified object  is equal to the current object; otherwise, false.
        /// </returns>
        /// <param name="other">The object to compare with the current object. </param>
        /// <filterpriority>2</filterpriority>
        public override bool Equals(object other)
        {
            var comp = other as ClaimsAuthRequiredAttribute;
            if (comp == null)
            {
                return false;
            }

            // Checked after the type test, so a null or foreign object returns false first.
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Compares the raw key fields, not the defaulted properties, and claim types in their
            // stored order, so the same types in a different order are unequal.
            return Order.Equals(comp.Order)
                   && Equals(comp.tokenManagerKey, this.tokenManagerKey)
                   && Equals(comp.tokenServiceIdKey, this.tokenServiceIdKey)
                   && Equals(comp.serviceRootHintKey, this.serviceRootHintKey)
                   && Equals(comp.reqTokenTemplateKey, this.reqTokenTemplateKey)
                   && this.claimTypes.SequenceEqual(comp.claimTypes)
                   && comp.RequireAllClaimTypes.Equals(RequireAllClaimTypes);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        /// <filterpriority>2</filterpriority>
        public override int GetHashCode()
        { 
            // Uses the same fields as Equals, so equal attributes hash equal. Each step is result
            // = (result * 397) ^ fieldHash, and the multiplication wraps on overflow under default
            // unchecked arithmetic.
            int result = Order.GetHashCode();
            result = (result * 397) ^ (this.tokenManagerKey != null ? this.tokenManagerKey.GetHashCode() : 0);
            result = (result * 397) ^ (this.tokenServiceIdKey != null ? this.tokenServiceIdKey.GetHashCode() : 0);
            result = (result * 397) ^ (this.serviceRootHintKey != null ? this.serviceRootHintKey.GetHashCode() : 0);
            result = (result * 397) ^ (this.reqTokenTemplateKey != null ? this.reqTokenTemplateKey.GetHashCode() : 0);
            // Claim types are folded in order with the same 397 step, matching the ordered
            // SequenceEqual in Equals.
            result = (result * 397) ^ (this.claimTypes != null
                ? this.claimTypes.Aggregate(0, (hash, claimType) => (hash * 397) ^ (claimType != null ? claimType.GetHashCode() : 0))
                : 0);
            result = (result * 397) ^ RequireAllClaimTypes.GetHashCode();

            return result;
        }
    }
}
