using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Obrotro.CloudServices.Ticketing.Api;
using Obrotro.DeliveryServices.Authentication.Cloud.Configuration;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.Diagnostics;
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Mvc.Controllers;
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
using Obrotro.DeliveryServices.Mvc.Route;
using Obrotro.DeliveryServices.Security.Cryptography.Algorithm;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.Controllers
{
    /// <summary>
    /// Request validation is off; values from the form are read unvalidated and encoded only where
    /// they are written into pages.
    /// </summary>
    [ValidateInput(false)]
    [SessionState(System.Web.SessionState.SessionStateBehavior.Disabled)]
    public abstract class CloudWebViewController : BaseMvcController
    {
        #region Public constants

        /// <summary>
        /// The webview action name
        /// </summary>
        public const string WebViewActionName = "WebView";

        /// <summary>
        /// Authentication response consumer action name
        /// </summary>
        public const string ConsumerActionName = "ConsumeAuthenticationResponse";

        /// <summary>
        /// Assertion consumer service action name
        /// </summary>
        public const string AssertionConsumerActionName = "ConsumeAssertion";

        /// <summary>
        /// Format for attribute to identify webview address
        /// </summary>
        private const string WebViewUrlHintFormat = "CloudForms:{0}:WebView";

        /// <summary>
        /// value to pass to SP to maintain state throughout exchange
        /// </summary>
        public const string CloudRelayStateName = "cloudRelayState";

        /// <summary>
        /// Return URI parameter name
        /// </summary>
        public const string ReturnUriParamName = "_ri";

        /// <summary>
        /// Context parameter name
        /// </summary>
        public const string ContextParamName = "_cx";

        /// <summary>
        /// Id parameter name
        /// </summary>
        public const string IdParamName = "_id";

        /// <summary>
        /// Return URL parameter name
        /// </summary>
        public const string ReturnUrlParamName = "_rt";

        /// <summary>
        /// Post parameter name
        /// </summary>
        public const string PostParamName = "_ps";

        /// <summary>
        /// Hash fragment parameter name
        /// </summary>
        public const string HashFragmentParamName = "_hf";

        /// <summary>
        /// Cross-site request forgery prevention parameter name
        /// </summary>
        public const string CsrfParamName = "_cs";

        /// <summary>
        /// Invalid parameter sets message to be returned back to the user
        /// </summary>
        public const string InvalidParameterSetsMessage =
            "You cannot have the _ri parameter with any of the following: _cx, _id, _cs, _hf, _rt or _ps";

        /// <summary>
        /// Mandatory parameter missing message to be returned back to the user
        /// </summary>
        public const string MandatoryParameterMissingMessage =
            "For a browser, you must supply all of the following: _cx, _id, and _cs, _ps and _hf are optional. For a native client _rt must be supplied and _ps is optional.";

        /// <summary>
        /// Paramter must have value message to be returned back to the user
        /// </summary>
        public const string ParameterMustHaveValueMessage =
            "The following must have non-empty or whitespace values: _id, _cs and _rt.";

        #endregion

        #region Private Constants

        /// <summary>
        /// The error template used when something goes wrong
        /// </summary>
        private const string ErrorTemplate = "<html><body><h1>Error</h1><p>{0}</p></body></html>";

        /// <summary>
        /// The error form name used to display webview errors
        /// </summary>
        private const string ErrorFormName = "CloudWebViewError";

        /// <summary>
        /// The native return to Forms template
        /// </summary>
        private const string NativeJavascriptReturnToFormsTemplate = @"<html>
  <head>
    <script type='text/javascript'>
      function completeAuthentication() {{
        var webviewResponse = '{0}';
        try {{
          window.external.obrotroExitWebview(webviewResponse);
        }} catch(err) {{
        }}
      }}
      window.onload=completeAuthentication;
    </script>
  </head>
  <body>Completing authentication...</body>
</html>";
        
        /// <summary>
        /// The native return to Forms template
        /// </summary>
        private const string NativeUriReturnToFormsTemplate = @"<html>
  <head>
    <script type='text/javascript'>
      function completeAuthentication() {{
        try {{
          window.location = '{0}#resumeForms:_result={1}';
        }} catch(err) {{
        }}
      }}
      window.onload=completeAuthentication;
    </script>
  </head>
  <body>Completing authentication...</body>
</html>";

        /// <summary>
        /// The browser return to Forms template
        /// </summary>
        private const string BrowserReturnToFormsTemplate = @"<html>
  <head>
    <script type='text/javascript'>
      function completeAuthentication() {{
        try {{
          window.location = '{0}';
        }} catch(err) {{
        }}
      }}
      window.onload=completeAuthentication;
    </script>
  </head>
  <body>Completing authentication...</body>
</html>";

        /// <summary>
        /// The location to return to
        /// </summary>
        private const string BrowserRedirectLocationTemplate = "{0}#resumeForms:_cx={1}&{2}={3}";

        /// <summary>
        /// The auto-post return to Forms template START
        /// </summary>
        private const string BrowserAutoPostReturnToFormsStartTemplate =
            "<html>\r\n" +
            "<head>\r\n" +
            "    <meta http-equiv='Content-Type' content='text/html; charset=UTF-8'>\r\n" +
            "    <style type='text/css'>\r\n" +
            "        body {{\r\n" +
            "            visibility: hidden;\r\n" +
            "        }}\r\n" +
            "    </style>\r\n" +
            "</head>\r\n" +
            "<body onload='document.forms[0].submit();'>\r\n" +
            "    <form action='{0}' method='post'>\r\n";

        /// <summary>
        /// The auto-post return to Forms template line
        /// </summary>
        private const string BrowserAutoPostParameterTemplate =
            "<input type=hidden name='{0}' value='{1}'>";

        /// <summary>
        /// The auto-post return to Forms template END
        /// </summary>
        private const string BrowserAutoPostReturnToFormEndTemplate =
            "        <span id='If you are not automatically redirected click '></span>\r\n" +
            "        <input id='Continue' type='submit' value='Continue'>\r\n" +
            "        <span id='Trailing phrase after Continue button'></span>\r\n" +
            "    </form>\r\n" +
            "</body>\r\n" +
            "</html>";

        /// <summary>
        /// The client-side redirect template
        /// </summary>
        private const string ClientRedirectTemplate =
            @"<html><head>     
      <script type='text/javascript'>
         <!--
            function Redirect() {{
               window.location='{0}';
            }}
            Redirect();
         //-->
      </script>    
   </head>
   <body></body></html>";

        #endregion

        #region Public Properties

        /// <summary>
        /// Starts the authentication process
        /// </summary>
        /// <param name="relayState">The relayState</param>
        /// <returns>The result of starting the process of authentication</returns>
        protected abstract ActionResult StartAuthentication(string relayState);

        /// <summary>
        /// Gets the Forms response data
        /// </summary>
        /// <param name="formData">The form data</param>
        /// <returns>The XML containing the Forms response data</returns>
        protected abstract string GetFormsResponseData(NameValueCollection formData);

        /// <summary>
        /// Gets the relayState
        /// </summary>
        /// <param name="formData">The form data</param>
        /// <returns>The relayState</returns>
        protected abstract string GetRelayState(NameValueCollection formData);

        #endregion

        #region Private Properties

        /// <summary>
        /// Signs and verifies the relay state so the return address and ids can't be changed
        /// between the start of the login and its response.
        /// </summary>
        private Hmac RelayStateHmac { get; set; }
        
        #endregion


        protected CloudWebViewController()
        {
            // The HMAC instance is looked up under the relay state name, so every subclass shares
            // one key.
            RelayStateHmac = ServiceLocation.GetInstance<Hmac>(CloudRelayStateName);
        }

        #region Action Methods

        /// <summary>
        /// Starts processing a Forms Web View request
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get | HttpVerbs.Post)]
        public ActionResult WebView()
        {

            // A GET takes its parameters from the query string, a POST from the unvalidated form.
            var parameters = Request.HttpMethod.Equals(HttpVerbs.Get.ToString(), StringComparison.OrdinalIgnoreCase) ?
                Request.QueryString : Request.Unvalidated.Form;

            Dictionary<string, string> validated;
            string reason;

            if (TryValidateParameters(parameters, out validated, out reason) == false)
            {
                // The reason is one of the fixed message constants, so it is put into the page
                // without encoding.
                return new ContentResult { Content = string.Format(ErrorTemplate, reason), ContentType = "text/html" };
            }

            // validated is null when no parameters or only an empty _ri were sent, so the return
            // URL check applies only to the browser parameter set.
            if ((validated != null)
                && validated.ContainsKey(ReturnUrlParamName)
                && (IsValidReturnUrl(validated[ReturnUrlParamName]) == false))
            {
                return RenderWebViewError("CloudForms:SamlErrorInvalidReturnUrlSpecified");
            }

            // With no validated parameters BuildRelayState returns null, and the login starts with
            // no relay state.
            return StartAuthentication(BuildRelayState(GetRelayStateParameters(validated), RelayStateHmac));
        }

        /// <summary>
        /// Consumes the authentication response
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get | HttpVerbs.Post)]
        public ActionResult ConsumeAuthenticationResponse()
        {
            var parameters = Request.HttpMethod.Equals(HttpVerbs.Get.ToString(), StringComparison.OrdinalIgnoreCase) ?
                Request.QueryString : Request.Unvalidated.Form;

            // check if the request received is a native call
            var relayState = GetRelayState(parameters);
            // A missing relay state marks a native client: the result is handed to the hosting
            // window through its external script call.
            if (relayState == null)
            {
                return new ContentResult
                {
                    Content = string.Format(NativeJavascriptReturnToFormsTemplate, HttpUtility.JavaScriptStringEncode(GetFormsResponseData(parameters))),
                    ContentType = "text/html"
                };
            }

            Dictionary<string, string> relayStateParameters;
            try
            {
                // DecodeRelayState throws when the signature does not match, and a null return or
                // failed subclass check is also treated as a failure here.
                relayStateParameters = DecodeRelayState(relayState, RelayStateHmac);
                if (VerifyRelayState(relayState, relayStateParameters) == false)
                {
                    throw new InvalidDataException("relayState");
                }
            }
            catch (Exception exception)
            {
                CloudFormsLogger.LogSamlRelayStateVerificationFailure(exception);
                // Every decoding or verification failure is logged and reported with the same
                // error page.
                return RenderWebViewError("CloudForms:SamlErrorRelayStateFailedVerification");
            }

            var samlData = GetFormsResponseData(parameters);
            // A relay state holding _ri sends the result to that URI in a resumeForms fragment,
            // escaped first as URI data and then as a script string.
            if (relayStateParameters.ContainsKey(ReturnUriParamName))
            {
                return new ContentResult
                {
                    Content = string.Format(
                        NativeUriReturnToFormsTemplate,
                        HttpUtility.JavaScriptStringEncode(relayStateParameters[ReturnUriParamName]),
                        HttpUtility.JavaScriptStringEncode(Uri.EscapeDataString(samlData))),
                    ContentType = "text/html"
                };
            }

            // Otherwise the relay state holds the browser set, and _rt, _id and _cx must be
            // present or the lookups throw.
            return BuildBrowserResult(relayStateParameters, samlData);
        }
        #endregion

        #region Public Static Methods

        /// <summary>
        /// Builds the URI corresponding to be used to access the web view page for CWC
        /// </summary>
        /// <param name="httpContext">Http context</param>
        /// <param name="controllerName">Controller name for CWC metatdata or CWC service provider</param>
        /// <returns>Web view URI</returns>
        public static Uri GetWebViewAddress(HttpContextBase httpContext, string controllerName)
        {
            // Use the provided HTTP to determine the MVC application root and create a new MVC route resolver
            if (httpContext == null)
            {
                // The context is needed both to resolve the application root and to find the
                // current route.
                throw new ArgumentNullException("httpContext");
            }

            if (string.IsNullOrWhiteSpace(controllerName))
            {
                throw new ArgumentNullException("controllerName");
            }

            var resolver = new MvcAbsoluteRouteResolver(new RequestContext
            {
                HttpContext = httpContext,
                RouteData = RouteTable.Routes.GetRouteData(httpContext)
            });

            // The URL hint is built per controller, e.g.
            // "CloudForms:CloudServiceProvider:WebView".
            var urlPath = resolver.ResolveRoute(
                new RouteValueDictionary(
                    new Dictionary<string, object>
                    {
                        {"controller", controllerName},
                        {"action", WebViewActionName},
                    }),
                string.Format(WebViewUrlHintFormat, controllerName));
        Uri result;
        // Null when the resolver does not yield an absolute URI.
        return !Uri.TryCreate(urlPath, UriKind.Absolute, out result) ? null : result;
        }

        /// <summary>
        /// Builds the URI corresponding to be used as the Consume Authentication Response URI for CWC
        /// </summary>
        /// <param name="httpContext">Http context</param>
        /// <param name="controllerName">Controller name for CWC metatdata or CWC service provider</param>
        /// <returns>Web view URI</returns>
        public static Uri GetConsumerAddress(HttpContextBase httpContext, string controllerName)
        {
            // Use the provided HTTP to determine the MVC application root and create a new MVC route resolver
            if (httpContext == null)
            {
                throw new ArgumentNullException("httpContext");
            }

            if (string.IsNullOrWhiteSpace(controllerName))
            {
                throw new ArgumentNullException("controllerName");
            }

            var resolver = new MvcAbsoluteRouteResolver(new RequestContext
            {
                HttpContext = httpContext,
                RouteData = RouteTable.Routes.GetRouteData(httpContext)
            });

            // This uses the web view hint format with the consumer action, so both addresses share
            // one hint per controller.
            var urlPath = resolver.ResolveRoute(
                new RouteValueDictionary(
                    new Dictionary<string, object>
                    {
                        {"controller", controllerName},
                        {"action", ConsumerActionName},
                    }),
                string.Format(WebViewUrlHintFormat, controllerName));

            Uri result;
            // Null when the resolver does not yield an absolute URI.
            return !Uri.TryCreate(urlPath, UriKind.Absolute, out result) ? null : result;

        }

        /// <summary>
        /// redirects to the specified address.
        /// http://stackoverflow.com/questions/1454833/asp-net-mvc-redirect-to-a-url-without-redirecting-the-browser
        /// </summary>
        /// <param name="redirectAddess">Address to redirect</param>
        /// <returns>Redirect action result</returns>
        public static ActionResult GetRedirectActionResult(string redirectAddess)
        {
            // Whitespace or empty addresses are rejected so the page never redirects to an empty
            // location.
            if (string.IsNullOrWhiteSpace(redirectAddess))
            {
                throw new ArgumentNullException("redirectAddess");
            }

            CloudFormsTracer.Tracer.WriteVerbose("[Redirect] {0}", redirectAddess);
            // The address is escaped as a script string because it goes inside a quoted JavaScript
            // literal.
            return new ContentResult { Content = string.Format(ClientRedirectTemplate, HttpUtility.JavaScriptStringEncode(redirectAddess)), ContentType = "text/html" };
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Renders a webview error page based on any error messages in the specified collection
        /// </summary>
        /// <param name="errorKey">The error key in the URI shortcut file / display class</param>
        /// <returns>Web view error content result</returns>
        protected ContentResult RenderWebViewError(string errorKey)
        {
            // If the template engine fails, the exception itself is rendered so the user still
            // gets a page.
            try
            {
                var webViewContent =
                    ServiceLocation.GetInstance<FormsTemplateEngine>()
                        .RenderTemplate(
                            ErrorFormName,
                            LocaliserConsumerAttribute.ParseUserLanguages(Request.UserLanguages),
                            new
                            {
                                Message = errorKey
                            });

                return new ContentResult { Content = webViewContent.InnerXml, ContentType = "text/html" };
            }
            catch (Exception exception)
            {
                return new ContentResult { Content = string.Format("<html><body><h1>Exception</h1><div>{0}</div></body></html>", HttpUtility.HtmlEncode(exception.ToString())), ContentType = "text/html" };
            }
        }
        #endregion
        #region Private Static Methods
        /// <summary>
        /// Verifies the received returl URL
        /// </summary>
        /// <param name="returnUrl">The return URL</param>
        /// <returns>True if the return URL is valid</returns>
        private static bool IsValidReturnUrl(string returnUrl)
        {
            // Whether a return URL is allowed is decided by the configured web view settings.
            return ServiceLocation.GetInstance<CloudAuthenticationSettings>().WebViewSettings.IsValidReturnUrl(returnUrl);
        }

        /// <summary>
        /// Splits a key=value line into its constituent parts guarding against the absense of the '=' character
        /// </summary>
        /// <param name="line">The line to split</param>
        /// <returns>An array with two elements containing the key and the value or an empty array</returns>
        private static string[] SplitLine(string line)
        {
            // Only the first '=' splits, so values may contain '=', e.g. "_rt=a=b" gives "_rt" and
            // "a=b".
            var index = line.IndexOf("=", StringComparison.Ordinal);
            if (index == -1)
            {
                // An empty array makes the caller drop lines that have no '='.
                return new string[0];
            }

            return new[] { line.Substring(0, index), line.Substring(index + 1) };
        }

        private static ContentResult BuildBrowserResult(Dictionary<string, string> parameters, string samlResponse)
        {
            // These three keys are required by the parameter validation, so direct indexing is
            // expected to succeed.
            var returnUrl = parameters[ReturnUrlParamName];
            var id = parameters[IdParamName];
            // The context is URL-encoded once here and used by both the redirect and the auto-post
            // results.
            var context = HttpUtility.UrlEncode(parameters[ContextParamName]);
            var csrf = (parameters.ContainsKey(CsrfParamName) == true) ? parameters[CsrfParamName] : null;
            var hashFragment = (parameters.ContainsKey(HashFragmentParamName) == true) ? parameters[HashFragmentParamName] : null;
            
            // Only the exact value "true" for _ps posts; anything else, or no _ps, redirects.
            if ((parameters.ContainsKey(PostParamName) == false) || (parameters[PostParamName].Equals("true", StringComparison.InvariantCulture) == false))
            {
                return BuildBrowserRedirectResult(returnUrl, id, context, csrf, hashFragment, samlResponse);
            }

            return BuildBrowserAutoPostResult(returnUrl, id, context, csrf, hashFragment, samlResponse);
        }

        private static ContentResult BuildBrowserRedirectResult(string returnUrl, string id, string context, string csrf, string hashFragment, string samlResponse)
        {
            var result = string.Format(BrowserRedirectLocationTemplate, returnUrl, context, id, samlResponse);
            if (csrf != null)
            {
                // The CSRF value is appended as it was received.
                result += string.Format("&{0}={1}", CsrfParamName, csrf);
            }
            if (hashFragment != null)
            {
                result += string.Format("&{0}={1}", HashFragmentParamName, HttpUtility.UrlEncode(hashFragment));
            }
            // The whole location is escaped as one script string before it goes into the page.
            return new ContentResult
            {
                Content = string.Format(BrowserReturnToFormsTemplate, HttpUtility.JavaScriptStringEncode(result)),
                ContentType = "text/html"
            };
        }

        private static ContentResult BuildBrowserAutoPostResult(string returnUrl, string id, string context, string csrf, string hashFragment, string samlResponse)
        {
            // Every value put into the form is attribute-encoded because the template uses
            // single-quoted attributes.
            var content = new StringBuilder(
                string.Format(
                    BrowserAutoPostReturnToFormsStartTemplate,
                    HttpUtility.HtmlAttributeEncode(returnUrl)));

            content.AppendLine(string.Format(BrowserAutoPostParameterTemplate, ContextParamName, HttpUtility.HtmlAttributeEncode(context)));
            // The id is used as the hidden field's name, so its value is the response under a name
            // the caller chose.
            content.AppendLine(string.Format(BrowserAutoPostParameterTemplate, HttpUtility.HtmlAttributeEncode(id), HttpUtility.HtmlAttributeEncode(samlResponse)));
            if (csrf != null)
            {
                content.AppendLine(string.Format(BrowserAutoPostParameterTemplate, CsrfParamName, HttpUtility.HtmlAttributeEncode(csrf)));
            }
            if (hashFragment != null)
            {
                content.AppendLine(string.Format(BrowserAutoPostParameterTemplate, HashFragmentParamName, HttpUtility.HtmlAttributeEncode(hashFragment)));
            }
            // The closing template adds a Continue button for when the auto-submit script does not
            // run.
            content.Append(BrowserAutoPostReturnToFormEndTemplate);

            return new ContentResult
            {
                Content = content.ToString(),
                ContentType = "text/html"
            };
        }

        /// <summary>
        /// Returns false only with a reason; true with a null dictionary means no usable parameters
        /// and a login without relay state.
        /// </summary>
        private static bool TryValidateParameters(
            NameValueCollection parameters,
            out Dictionary<string, string> validated,
            out string reason)
        {
            validated = null;
            reason = null;

            // No parameters is valid and gives a plain login with no return information.
            if ((parameters == null) || (parameters.HasKeys() == false))
            {
                return true;
            }

            // Only key presence is checked here; values are checked further down.
            var values = new List<string>(parameters.AllKeys);

            // Both the context - id format and the full redirect URI format are valid
            if (values.Contains(ReturnUriParamName))
            {
                // But not both at the same time
                if ((values.Contains(ContextParamName) == true)
                    || (values.Contains(IdParamName) == true)
                    || (values.Contains(ReturnUrlParamName) == true)
                    || (values.Contains(PostParamName) == true)
                    || (values.Contains(CsrfParamName) == true))
                {
                    // _ri marks the native URI mode and can't be mixed with any browser parameter
                    // except _hf.
                    reason = InvalidParameterSetsMessage;
                    return false;
                }

                if (string.IsNullOrWhiteSpace(parameters[ReturnUriParamName]))
                {
                    // An empty _ri is accepted but carries nothing, so validated stays null.
                    return true;
                }

                validated = new Dictionary<string, string> { { ReturnUriParamName, parameters[ReturnUriParamName] } };
                return true;
            }

            if ((values.Contains(ContextParamName) == false)
                && (values.Contains(IdParamName) == false)
                && (values.Contains(ReturnUrlParamName) == false)
                && (values.Contains(PostParamName) == false)
                && (values.Contains(CsrfParamName) == false))
            {
                // Unrelated parameters alone, such as only _hf, are treated like no parameters at
                // all.
                return true;
            }

            // We tolerate the presence of hash_fragment for compatibility with previous version of this controller
            if ((values.Contains(ContextParamName) == false)
                || (values.Contains(IdParamName) == false)
                || (values.Contains(ReturnUrlParamName) == false))
            {
                // Once any browser parameter is present, _cx, _id and _rt must all be present.
                reason = MandatoryParameterMissingMessage;
                return false;
            }

            // _cx may be present but empty; _id and _rt must have real values.
            if (string.IsNullOrWhiteSpace(parameters[IdParamName]) || string.IsNullOrWhiteSpace(parameters[ReturnUrlParamName]))
            {
                reason = ParameterMustHaveValueMessage;
                return false;
            }

            validated = new Dictionary<string, string>
            {
                { ContextParamName, parameters[ContextParamName] },
                { IdParamName, parameters[IdParamName] },
                { ReturnUrlParamName, parameters[ReturnUrlParamName] }
            };

            // Optional values are copied only when non-blank, so a blank one acts as if it were
            // absent.
            if ((values.Contains(CsrfParamName) == true) && (string.IsNullOrWhiteSpace(parameters[CsrfParamName]) == false))
            {
                validated.Add(CsrfParamName, parameters[CsrfParamName]);
            }

            if ((values.Contains(PostParamName) == true) && (string.IsNullOrWhiteSpace(parameters[PostParamName]) == false))
            {
                validated.Add(PostParamName, parameters[PostParamName]);
            }

            if ((values.Contains(HashFragmentParamName) == true) && (string.IsNullOrWhiteSpace(parameters[HashFragmentParamName]) == false))
            {
                validated.Add(HashFragmentParamName, parameters[HashFragmentParamName]);
            }

            return true;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Subclasses may add or change what is stored in the relay state; by default it is the
        /// validated set unchanged.
        /// </summary>
        protected virtual Dictionary<string, string> GetRelayStateParameters(Dictionary<string, string> parameters)
        {
            return parameters;
        }

        /// <summary>
        /// Subclasses may add checks on the decoded relay state; by default every correctly signed
        /// one passes.
        /// </summary>
        protected virtual bool VerifyRelayState(string relayState, Dictionary<string, string> parameters)
        {
            return true;
        }

        #endregion

        #region Public Static Methods

        /// <summary>
        /// The parameters are written as key=value lines, compressed, signed, then web-safe base64
        /// encoded.
        /// </summary>
        public static string BuildRelayState(Dictionary<string, string> parameters, Hmac relayStateHmac)
        {
            if (relayStateHmac == null)
            {
                throw new ArgumentNullException("relayStateHmac");
            }

            // Returns null for no parameters, so an empty relay state is never signed.
            if ((parameters == null) || (parameters.Count == 0))
            {
                return null;
            }

            StringBuilder buffer = new StringBuilder();
            foreach (var key in parameters.Keys)
            {
                // Keys and values are written raw; a value with a line break would split into
                // extra lines when decoded.
                buffer.AppendLine(string.Format("{0}={1}", key, parameters[key]));
            }

            string relayState =
                relayStateHmac.IntegrityProtectBytes(
                    CompressionUtilities.Compress(buffer.ToString())).ToWebsafeBase64(true);

            return relayState;
        }

        /// <summary>
        /// Reverses BuildRelayState; throws when the signature does not match and returns null for
        /// a blank input.
        /// </summary>
        public static Dictionary<string, string> DecodeRelayState(string encodedRelayState, Hmac relayStateHmac)
        {
            if (relayStateHmac == null)
            {
                throw new ArgumentNullException("relayStateHmac");
            }

            if (string.IsNullOrWhiteSpace(encodedRelayState))
            {
                // A blank relay state gives null, and the consumer then fails when it reads the
                // parameters.
                return null;
            }

            byte[] data;
            if (!relayStateHmac.IntegrityVerify(encodedRelayState.FromWebsafeBase64(), out data))
            {
                // Data that fails verification is never decompressed or parsed.
                throw new ArgumentOutOfRangeException("encodedRelayState");
            }

            // Blank lines and lines with no '=' are skipped; a repeated key would make
            // ToDictionary throw.
            return
                CompressionUtilities.Decompress(data)
                    .Split(new[] { Environment.NewLine }, StringSplitOptions.None)
                    .Where(l => string.IsNullOrWhiteSpace(l) == false)
                    .Select(SplitLine)
                    .Where(data2 => data2.Length == 2)
                    .ToDictionary(data2 => data2[0], data2 => data2[1]);

        }
        #endregion

    }

}
