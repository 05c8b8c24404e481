using System.Web.Mvc;
using Obrotro.DeliveryServices.Security.ObneZo.Helpers;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.Security.ObneZo
{
    using System;
    using System.Configuration;
    using System.Linq;
    using System.Web;
    using Obrotro.DeliveryServices.ServiceLocator;

    /// <summary>
    /// The result to be returned when an action needs to give a response challenging the user to meet the requirements expressed
    /// by the attached <see cref="ClaimsAuthRequiredAttribute.RequiredTokenTemplate" />. For more information see RFC2617.
    /// </summary>
    public class IssueChallengeActionResult : ActionResult
    {
        #region Fields & Properties

        private readonly ICloudCustomer cloudCustomer;
        private readonly ITokenService tokenService;
        private readonly string requiredTokenTemplate;
        private readonly string reason;
        private readonly string serviceRootHint;

        /// <summary>
        /// The format of the WWW-Authenticate header value.
        /// </summary>
        private const string AuthenticateHeaderFormat = "{0} realm=\"{1}\", reqtokentemplate=\"{2}\", reason=\"{3}\", locations=\"{4}\", serviceroot-hint=\"{5}\"";

        /// <summary>
        /// The format of each entry in the locations list: separator followed by the location.
        /// </summary>
        private const string LocationHeaderFormat = "{0}{1}";

        /// <summary>
        /// The expected format for the DsAuth realm value - ie: TokenServiceId.AuthDomain.token .
        /// </summary>
        private const string DsAuthRealmFormat = "1.{0}.{1}.token";

        /// <summary>
        /// Initializes a new instance of the <see cref="IssueChallengeActionResult"/> class.
        /// </summary>
        /// <param name="service"> <see cref="ITokenService"/> that will provide the details for the response challenge. </param>
        /// <param name="reqTokenTemplate"> The required token template. </param>
        /// <param name="challengeReason"> The reason. </param>
        /// <param name="serviceRootHint"> The service root hint. <see cref="ClaimsAuthSchemeConfigurationSection"/> for more information.</param>
        public IssueChallengeActionResult(ITokenService service, string reqTokenTemplate, string challengeReason, string serviceRootHint)
        {
            if (service == null)
            {
                throw new ArgumentNullException("service");
            }

            if (service.TrustedIssuers == null || service.TrustedIssuers.Count <= 0)
            {
                ObneZoTracer.Tracer.WriteError(
                    "The following token service must have trusted issuers: {0}", service.Id);
                throw new ConfigurationErrorsException(ObneZoLocaliser.TokenServiceNoTrustedIssuers(service.Id));
            }

            this.tokenService = service;            
            this.cloudCustomer = ServiceLocation.GetInstanceOrDefault<ICloudCustomer>();
            this.requiredTokenTemplate = reqTokenTemplate;
            this.reason = challengeReason;
            this.serviceRootHint = serviceRootHint;
        }

        /// <summary>
        /// Gets the reason.
        /// </summary>
        /// <value>The reason.</value>
        public string Reason
        {
            get
            {
                return this.reason;
            }
        }

        /// <summary>
        /// Gets the required token template.
        /// </summary>
        /// <value>The required token template.</value>
        public string RequiredTokenTemplate
        {
            get
            {
                return this.requiredTokenTemplate;
            }
        }

        /// <summary>
        /// Gets the token service.
        /// </summary>
        /// <value>The token service.</value>
        public ITokenService TokenService
        {
            get
            {
                return this.tokenService;
            }
        }

        /// <summary>
        /// Gets the service root hint.
        /// </summary>
        /// <value>The service root hint.</value>
        public string ServiceRootHint
        {
            get
            {
                return this.serviceRootHint;
            }
        }

        #endregion

        #region Public implementation

        /// <summary>
        /// Construct the challenge. Sets the status code to 401 and include the required token template in the headers.
        /// </summary>
        /// <param name="context">The <see cref="T:System.Web.Mvc.ControllerContext"/> for the current controller.</param>
        public override void ExecuteResult(ControllerContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            if (this.tokenService == null || this.tokenService.TrustedIssuers == null || this.tokenService.TrustedIssuers.Count <= 0
                || context.HttpContext == null || context.HttpContext.Response == null)
            {
                return;
            }
                        
            var response = context.HttpContext.Response;

            response.StatusCode = (int)System.Net.HttpStatusCode.Unauthorized;

            Func<string, bool> notEmptyString = issuer => issuer != string.Empty;

            var locations = this.tokenService.TrustedIssuers.Keys.Select(this.GetLocation())
                .Where(notEmptyString).Distinct().ToList().Aggregate(string.Empty, Location());

            var realm = cloudCustomer != null//is this a tenant ? 
                ? string.Format(DsAuthRealmFormat, this.tokenService.Id, this.cloudCustomer.AuthDomain)
                : this.tokenService.Id;

            response.AddHeader(ClaimsAuthRequiredAttribute.AuthenticateHeaderName, string.Format(AuthenticateHeaderFormat, ClaimsAuthRequiredAttribute.ObneZoSchemeName, realm, this.requiredTokenTemplate, this.reason, locations, CanonicaliseUrl(this.serviceRootHint)));
        }

        #endregion

        #region private methods       

        /// <summary>
        /// Location creates the formatted response header for the WWW-Authenticate header location and the URL.
        /// </summary>
        /// <returns>A function that the IssueChallengeActionResult uses that returns a formatted 
        /// response header for each of the WWW-Authenticate headers.</returns>
        [System.ComponentModel.Localizable(false)]
        private static Func<string, string, string> Location()
        {
            return (current, location)
                => current + string.Format(
                    LocationHeaderFormat, current.Length > 0 ? "|" : null, location);
        }

        /// <summary>
        /// Helper method for retrieving the issuer location.
        /// </summary>
        /// <returns>
        /// A function returning the canonicalised location of the trusted issuer with the given id, or an empty string if it cannot be made well-formed.
        /// </returns>
        private Func<string, string> GetLocation()
        {
            Func<string, string> location = 
                issuerId => CanonicaliseUrl(this.tokenService.TrustedIssuers[issuerId].Location);

            return (location);
        }

        /// <summary>
        /// Given a URL this will ensure that it is escaped and have it's within correct bounds.
        /// </summary>
        /// <param name="url"> The URL that should be canonicalised.</param>
        /// <returns>The url escaped and wrapped appropriately.</returns>
        public static string CanonicaliseUrl(Uri url)
        {
            if (url == null)
            {
                return string.Empty;
            }

            return CanonicaliseUrl(url.ToString());
        }

        /// <summary>
        /// Given a URL this will ensure that it is escaped and have it's within correct bounds.
        /// </summary>
        /// <param name="url"> The URL that should be canonicalised.</param>
        /// <returns>The url escaped and wrapped appropriately.</returns>
        public static string CanonicaliseUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                ObneZoTracer.Tracer.WriteWarning(
                    "[IssueChallengeActionResult.CanonicaliseUrl] Empty string url provided.");
                return string.Empty;
            }

            // Check that the url is well formed, as HTTP 1.1 dictates that the URI in the caller request is in theory not hex-encoded. 
            // Then escape the resulting string.
            // Doing the other way around i.e. escaping a well-formed URI would produce an ill-formed string if the actual URI has special character in the middle of the string.
            // Example the proposed RST URI: “http://localhost/storefront/import/adfs/v2.0/wstrust/usernamemixed?rsttoken=very-long-string-with-special-characters...”.
            // Escaping this would also impact the url we use to match for routing

            if (Uri.IsWellFormedUriString(url, UriKind.Absolute))
            {
                return url;
            }

            string escapedUrl = Uri.EscapeUriString(url);

            escapedUrl = Uri.IsWellFormedUriString(escapedUrl, UriKind.Absolute) ? escapedUrl : string.Empty;
            if (ObneZoTracer.Tracer.TraceError && string.IsNullOrEmpty(escapedUrl))
            {
                ObneZoTracer.Tracer.WriteError(
                    "[IssueChallengeActionResult.CanonicaliseUrl] Unable to create a well-formed url from: {0} returning an empty string",
                    url);
            }

            return escapedUrl;
        }
        #endregion
    }
}
