/*
 * Serves the current two-factor access code as plain text to test automation. The endpoint answers
 * only when username/password authentication is configured with two-factor enabled in test mode,
 * and returns 404 otherwise. The caller sends a Basic header of "customer:hash". The customer must
 * equal the first DNS label of the request host. The hash must be the base64 HMAC-SHA256, keyed by
 * that customer's test secret, of the access code address, which is the resolved endpoint template
 * plus the messageId. The code itself comes from the username/password conversation held in the
 * request's persistent state.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using Obrotro.DeliveryServices.Authentication.Cloud.Configuration;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.Automation;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.Conversation;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.Diagnostics;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Mvc.Controllers;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.Mvc.Route;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Security.Cryptography;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.Automation
{
    [ValidateInput(false)]
    [SessionState(SessionStateBehavior.Required)]
    public class TwoFactorAutomationController : BaseMvcController
    {
        private const string CloudFormsControllerName = "CloudFormsAuthentication";
        private const string AuthenticateActionName = "Authenticate";
        private const string AutomationPath = "/TwoFactorAutomation/";
        /// <summary>
        /// URL hint passed to the route resolver when building the absolute endpoint.
        /// </summary>
        private const string AccessCodeUrlHint = "CloudForms:2FAAccessCode";

        /// <summary>
        /// ASCII encoding turns any non-ASCII character into '?', so the secret and the address
        /// must hash the same way on both sides.
        /// </summary>
        private static readonly ASCIIEncoding Encoder = new ASCIIEncoding();
        
        private CloudAuthenticationSettings AuthenticationSettings { get; set; }

        private ITestSecrets TestSecrets { get; set; }

        public TwoFactorAutomationController()
        {
            // Resolved by name, so this registration has to exist when the controller is built.
            AuthenticationSettings = ServiceLocation.GetInstance<CloudAuthenticationSettings>("defaultCloudAuthenticationSettings");
            TestSecrets = ServiceLocation.GetInstance<ITestSecrets>();
        }
        
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult AccessCode(string messageId)
        {
            // All three settings must hold. If any is off, the endpoint reports 404 instead of
            // revealing that it exists.
            if (!AuthenticationSettings.AuthenticationMethod.Equals("usernamePassword", StringComparison.OrdinalIgnoreCase) ||
                !AuthenticationSettings.TwoFactor.Enabled ||
                !AuthenticationSettings.TwoFactor.TestMode)
            {
                return new HttpNotFoundResult();
            }

            try
            {
                // Checked before the conversation is read, so an unauthorised caller never touches
                // the session's code.
                if (!Authorize(messageId))
                    return new HttpStatusCodeResult(HttpStatusCode.Forbidden);

                var code = GetAccessCode(messageId);

                // A missing conversation or code also gives 403, not 404.
                return code != null ? (ActionResult)new ContentResult { Content = code, ContentType = "text/plain" } : new HttpStatusActionResult(HttpStatusCode.Forbidden);
            }
            catch (Exception ex)
            {
                CloudFormsTracer.Tracer.WriteError("[TwoFactorAutomation] Error:{0}", ex);
                // This includes a password part that is not valid base64, because
                // Convert.FromBase64String throws FormatException.
                return new HttpStatusCodeResult(HttpStatusCode.InternalServerError);
            }
        }
        /// <summary>
        /// Encapsulates the UI To controller URL mapping (domain knowledge) to get the endpoint for the url to request the latest access code
        /// </summary>
        public static Uri GetAccessCodeEndpointTemplate(HttpContextBase httpContext)
        {
            if (httpContext == null)
                throw new ArgumentNullException("httpContext");

            // Route for CloudFormsAuthentication/Authenticate. AutomationPath is appended to the
            // resolved URL rather than routed.
            RouteValueDictionary routeValues = new RouteValueDictionary(new Dictionary<string, object>() {{"controller", CloudFormsControllerName}, {"action", AuthenticateActionName}});

            RequestContext requestContext = new RequestContext()
            {
                HttpContext = httpContext,
                RouteData = RouteTable.Routes.GetRouteData(httpContext)
            };

            var routeResolver = new MvcAbsoluteRouteResolver(requestContext);

            var accessCodeEndpoint = routeResolver.ResolveRoute(routeValues, AccessCodeUrlHint) + AutomationPath;

            CloudFormsTracer.Tracer.WriteVerbose("[TwoFactorAutomation] The resolved Access Code endpoint is: {0}", accessCodeEndpoint);

            Uri accessCodeEndpointUri;
            // A resolved value that is not an absolute URI gives null instead of throwing.
            if (!Uri.TryCreate(accessCodeEndpoint, UriKind.Absolute, out accessCodeEndpointUri))
            {
                return null;
            }

            return accessCodeEndpointUri;
        }

        /// <summary>
        /// Gets the address used to post client empty form to retrieve the latest access code
        /// </summary>
        private static string GetAccessCodeAddress(HttpContextBase httpContext, string messageId)
        {
            if (httpContext == null)
                throw new ArgumentNullException(nameof(httpContext));

            if (string.IsNullOrWhiteSpace(messageId))
                throw new ArgumentNullException(nameof(messageId));

            return GetAccessCodeEndpointTemplate(httpContext) + messageId;
        }

        /// <summary>
        /// Gets the address used to post client empty form to retrieve the latest access code given a template and messageId
        /// </summary>
        public static string GetAccessCodeAddress(string addressTemplate, string messageId)
        {
            if(string.IsNullOrWhiteSpace(addressTemplate))
                throw new ArgumentNullException(nameof(addressTemplate));

            if (string.IsNullOrWhiteSpace(messageId))
                throw new ArgumentNullException(nameof(messageId));

            return addressTemplate + messageId;
        }

        private string GetAccessCode(string messageId)
        {
            var statefulData = HttpContext.GetPersistentState();
            if (statefulData?.CurrentConversation == null)
            {
                CloudFormsTracer.Tracer.WriteError("[TwoFactorAutomation] Could not find conversation state");
                return null;
            }

            // Any other conversation type gives null here, which AccessCode turns into 403.
            var conversation = statefulData.CurrentConversation as CloudUsernamePasswordConversation;

            return conversation?.GetAccessCode(messageId);
        }

        private bool Authorize(string messageId)
        {
            var authHeader = HttpContext.Request.Headers["Authorization"];
            if (authHeader == null || !authHeader.StartsWith("Basic"))
            {
                CloudFormsTracer.Tracer.WriteError("[TwoFactorAutomation] Could not find http Basic header");
                return false;
            }

            CloudFormsTracer.Tracer.WriteError("[TwoFactorAutomation] Authorization header received");
            // Strips the "Basic " prefix and base64-decodes the rest as ASCII, expecting
            // "customer:hash".
            var decoded = Encoder.GetString(authHeader.Substring("Basic ".Length).Trim().FromBase64());

            var credentials = decoded.Split(':');
            // A base64 hash contains no colon, so exactly two parts are expected. Extra colons in
            // either part fail here.
            if (credentials.Length != 2)
            {
                CloudFormsTracer.Tracer.WriteError("[TwoFactorAutomation] Could not find username and password");
                return false;
            }

            var username = credentials[0];
            if (!VerifyUsername(username))
            {
                CloudFormsTracer.Tracer.WriteError("[TwoFactorAutomation] Failed to verify customer: {0}", username);
                return false;
            }

            // The username doubles as the customer key for the secret lookup.
            var secret = TestSecrets.GetTestSecret(username);
            if (string.IsNullOrWhiteSpace(secret))
            {
                CloudFormsTracer.Tracer.WriteError("[TwoFactorAutomation] No secret found for customer: {0}", username);
                return false;
            }

            // Signs this server's view of the address, so a hash made for another host or
            // messageId will not match.
            var computedHash = GenerateHash(HttpContext, secret, messageId);
            var givenHash = Convert.FromBase64String(credentials[1]);

            return HashEquals(computedHash, givenHash);
        }

        private bool VerifyUsername(string username)
        {
            if (string.IsNullOrWhiteSpace(username))
            {
                CloudFormsTracer.Tracer.WriteError("[TwoFactorAutomation] Empty username");
                return false;
            }

            // An IP-address or missing host has no customer label to compare against.
            if (Request.Url == null || Request.Url.HostNameType != UriHostNameType.Dns)
            {
                CloudFormsTracer.Tracer.WriteError("[TwoFactorAutomation] Invalid Http Request: {0}", Request.Url);
                return false;
            }

            CloudFormsTracer.Tracer.WriteVerbose("[TwoFactorAutomation] Validating: {0} against: {1}", username, Request.Url);

            // Host "acme.example.com" splits into ["acme", "example", "com"], so username "ACME"
            // passes. A single-label host such as "localhost" always fails.
            var hostNameSections = Request.Url.Host.Split('.');

            return hostNameSections.Length > 1 && string.Equals(username, hostNameSections[0], StringComparison.OrdinalIgnoreCase);
        }

        private static byte[] GenerateHash(HttpContextBase httpContext, string secret, string messageId)
        {
            if (httpContext == null)
                return null;

            if (string.IsNullOrWhiteSpace(secret))
                throw new ArgumentNullException("secret");

            if (string.IsNullOrWhiteSpace(messageId))
                throw new ArgumentNullException("messageId");

            // Key is the ASCII bytes of the secret. The output is 32 bytes, which is 44 base64
            // characters in the header.
            using (var hasher = new HMACSHA256Cng(Encoder.GetBytes(secret)))
            {
                return hasher.ComputeHash(Encoder.GetBytes(GetAccessCodeAddress(httpContext, messageId)));
            }
        }

        /// <summary>
        /// Performs a compare in non-branching to prevent timing attacks
        /// </summary>
        public static bool HashEquals(byte[] computedHash, byte[] storedHash)
        {
            // ORs together the XOR of every byte pair. It stays 0 only when each compared pair is
            // equal.
            byte andableAccum = 0;
            var i = storedHash.Length < computedHash.Length ? storedHash.Length : computedHash.Length;
            // Loops over the shorter length so neither array is indexed past its end, and always
            // touches every compared byte before deciding.
            for (uint j = 0; j < i; j++)
            {
                andableAccum |= (byte) (computedHash[j] ^ storedHash[j]);
            }

            // The length check comes last. For example, [1,2] against [1,3] gives 2^3 = 1, so the
            // result is false, and [1,2] against [1,2,0] fails on length alone.
            return storedHash.Length == computedHash.Length && andableAccum == 0;
        }
    }
}
