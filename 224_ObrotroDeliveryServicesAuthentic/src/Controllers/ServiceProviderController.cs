using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.IO.Compression;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using Obrotro.DeliveryServices.Authentication.Forms.Template.RequirementAPI;
using Obrotro.DeliveryServices.Authentication.Saml20.Forms.Configuration;
using Obrotro.DeliveryServices.Authentication.Saml20.Forms.Diagnostics;
using Obrotro.DeliveryServices.Authentication.Saml20.Forms.Messages;
using Obrotro.DeliveryServices.Authentication.Saml20.Forms.Properties;
using Obrotro.DeliveryServices.Authentication.Saml20.Metadata;
using Obrotro.DeliveryServices.Authentication.Saml20.Models;
using Obrotro.DeliveryServices.Mvc.Controllers;
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
using Obrotro.DeliveryServices.Mvc.Route;
using Obrotro.DeliveryServices.Security.Cryptography.Algorithm;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.Authentication.Saml20.Forms.Controllers
{
	/// <summary>
	/// Controller for recieving the inbound saml response message.
	/// </summary>
	[ValidateInput(false)]
	[SessionState(System.Web.SessionState.SessionStateBehavior.Disabled)]
	public class ServiceProviderController : BaseMvcController
	{
		private const string ControllerName = "ServiceProvider";
		public const string AssertionConsumerActionName = "ConsumeAssertion";
		private const string WebViewUrlHint = "Saml:ServiceProviderEndpoint";
		public const string WebViewActionName = "WebView";

		public const string SamlRelayStateName = "samlRelayState";
		public const string ReturnUriParamName = "_ri";

		public const string ContextParamName = "_cx";
		public const string IdParamName = "_id";
		public const string ReturnUrlParamName = "_rt";
		public const string PostParamName = "_ps";
		public const string HashFragmentParamName = "_hf";
		public const string CsrfParamName = "_cs";

		public const string InvalidParameterSetsMessage = "You cannot have the _ri parameter with any of the following: _cx, _id, _cs, _hf, _rt or _ps";
		public const string MandatoryParameterMissingMessage = "For a browser, you must supply all of the following: _cx, _id, and _cs, _ps and _hf are optional. For a native client _rt must be supplied and _ps is optional.";
		public const string ParameterMustHaveValueMessage = "The following must have non-empty or whitespace values: _id, _cs and _rt.";

		private const string ErrorTemplate = "<html><body><h1>Error</h1><p>{0}</p></body></html>";
		private const string ErrorFormName = "SamlError";

		private const string NativeJavascriptReturnToFormsTemplate = @"<html>
  <head>
    <script type='text/javascript'>
      function completeAuthentication() {{
        var samlResponse = '{0}';
        try {{
          window.external.obrotroExitWebview(samlResponse);
        }} catch(err) {{
        }}
      }}
      window.onload=completeAuthentication;
    </script>
  </head>
  <body>Completing authentication...</body>
</html>";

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

		private const string BrowserRedirectLocationTemplate = "{0}#resumeForms:_cx={1}&{2}={3}";
		private const string BrowserAutoPostReturnToFormsStartTemplate = @"<html>
<head>
    <meta http-equiv='Content-Type' content='text/html; charset=UTF-8'>
    <style type='text/css'>
        body {{
            visibility: hidden;
        }}
    </style>
</head>
<body onload='document.forms[0].submit();'>
    <form action='{0}' method='post'>
";

		private const string BrowserAutoPostParameterTemplate = "<input type=hidden name='{0}' value='{1}'>";
		private const string BrowserAutoPostReturnToFormEndTemplate = @"        <span id='If you are not automatically redirected click '></span>
        <input id='Continue' type='submit' value='Continue'>
        <span id='Trailing phrase after Continue button'></span>
    </form>
</body>
</html>";

		public ServiceProviderController()
		{
			SamlManager = ServiceLocation.GetInstance<SamlManager>("SamlFormsManager");
			RelayStateHmac = ServiceLocation.GetInstance<Hmac>(SamlRelayStateName);
		}

		/// <summary>
		/// Gets and sets the registered SamlManager instance.
		/// </summary>
		private SamlManager SamlManager { get; set; }

		/// <summary>
		/// Gets and sets the registered Hmac instance.
		/// </summary>
		private Hmac RelayStateHmac { get; set; }

		/// <summary>
		/// Metadata page that can be used to configure the downstream IdP.
		/// </summary>
		/// <returns></returns>
		[AcceptVerbs(HttpVerbs.Get)]
		public ActionResult Metadata()
		{
			var instance = new MvcAbsoluteRouteResolver(ControllerContext.RequestContext);
			var acsEndpointUri = instance.ResolveRoute(
				new RouteValueDictionary {
					{ "action", AssertionConsumerActionName },
					{ "controller", ControllerName }
				},
				string.Format("{0}.{1}", ControllerName, AssertionConsumerActionName));

			return new ContentResult
			{
				Content = ServiceProviderMetadataBuilder.GetServiceProviderMetadata(SamlManager, acsEndpointUri),
				ContentType = "application/samlmetadata+xml"
			};
		}

		/// <summary>
		/// Receives authentication requests from outer authentication protocol plugins.
		/// </summary>
		/// <returns></returns>
		[AcceptVerbs(HttpVerbs.Get | HttpVerbs.Post)]
		public ActionResult WebView()
		{
			string reason;
			Dictionary<string, string> validated;

			var requestToValidate = Request.HttpMethod.Equals(HttpVerbs.Get.ToString(), StringComparison.OrdinalIgnoreCase) ?
				Request.QueryString :
				Request.Unvalidated.Form;

			if (TryValidateParameters(requestToValidate, out validated, out reason) == false)
			{
				return new ContentResult { Content = string.Format(ErrorTemplate, reason), ContentType = "text/html" };
			}
			
			if (validated != null && validated.ContainsKey("_rt") && !IsValidReturnUrl(validated["_rt"]))
			{
				return Error(SamlFormsMessages.InvalidReturnUrlKey);
			}

			var relayState = BuildRelayState(validated, RelayStateHmac);
			var instance = SamlManager;
			if ((instance.Settings.IdentityProvider.SingleSignOnService.IsPostBinding() &&
				 instance.Settings.IdentityProvider.SingleSignOnService.PostAddress == null) ||
				(instance.Settings.IdentityProvider.SingleSignOnService.IsRedirectBinding() &&
				 instance.Settings.IdentityProvider.SingleSignOnService.RedirectAddress == null))
			{
				// missing idp config
				return Error(SamlFormsMessages.IdPNotConfiguredKey);
			}

			if (instance.Settings.IdentityProvider.SingleSignOnService.IsRedirectBinding() == false)
			{
				return new ContentResult { Content = instance.GetSamlRequestPostPage(relayState), ContentType = "text/html" };
			}
			return new RedirectResult(instance.CreateSamlAuthenticationRequestRedirectUri(relayState).ToString());
		}

		/// <summary>
		/// Receives the inbound saml response message back from this site and communicates
		/// the packed response data back to the webview
		/// </summary>
		/// <returns></returns>
		[AcceptVerbs(HttpVerbs.Get | HttpVerbs.Post)]
		public ActionResult ConsumeAssertion()
		{
			var request = Request.HttpMethod.Equals(HttpVerbs.Get.ToString(), StringComparison.OrdinalIgnoreCase) ? Request.QueryString : Request.Unvalidated.Form;
			var relayState = request["RelayState"];
			var responseResult = GetPackedSamlData(request);

			// check and process the relay state
			if (string.IsNullOrWhiteSpace(relayState))
			{
				return new ContentResult() { Content = string.Format(NativeJavascriptReturnToFormsTemplate, HttpUtility.JavaScriptStringEncode(responseResult)), ContentType = "text/html" };
			}
			Dictionary<string, string> relayStateData;
			try
			{
				relayStateData = DecodeRelayState(relayState, RelayStateHmac);
			}
			catch (Exception ex)
			{
				SamlFormsLogger.LogRelayStateVerificationFailure(ex);
				return Error(SamlFormsMessages.RelayStateFailedVerificationKey);
			}

			if (relayStateData.ContainsKey(ReturnUriParamName))
			{
				return new ContentResult { Content = string.Format(NativeUriReturnToFormsTemplate, HttpUtility.JavaScriptStringEncode(relayStateData[ReturnUriParamName]), HttpUtility.JavaScriptStringEncode(HttpUtility.UrlEncode(responseResult))), ContentType = "text/html" };
			}
			return BuildBrowserResult(relayStateData, responseResult);
		}

		/// <summary>
		/// Gets the endpoint to connect fb_saml to this instance of the requestor.
		/// </summary>
		/// <remarks>If settings have been misconfigured creating the endpoint, will return a null uri</remarks>
		/// <param name="httpContext">descrpition of http context for accessing avaialble args</param>
		/// <returns>Uri to fb_saml back to sfb_forms. null if invalid config.</returns>
		public static Uri GetWebViewAddress(HttpContextBase httpContext)
		{
			if (httpContext == null)
			{
				throw new ArgumentNullException("httpContext");
			}
			var instance = new MvcAbsoluteRouteResolver(new RequestContext {HttpContext = httpContext, RouteData = RouteTable.Routes.GetRouteData(httpContext)});
			var uriString = instance.ResolveRoute(
				new RouteValueDictionary { { "controller", ControllerName }, { "action", WebViewActionName } }, 
				WebViewUrlHint);

			Uri result;
			return Uri.TryCreate(uriString, UriKind.Absolute, out result) == false ? null : result;
		}

		/// <summary>
		/// Generic error handling helper to create a echo a key.
		/// </summary>
		/// <param name="errorKey">key</param>
		/// <returns>Content result with error description</returns>
		private ContentResult Error(string errorKey)
		{
			try
			{
				var result = ServiceLocation.GetInstance<FormsTemplateEngine>().RenderTemplate(ErrorFormName,
					LocaliserConsumerAttribute.ParseUserLanguages(Request.UserLanguages),
					new { errorKey }, null);

				return new ContentResult { Content = result.InnerXml, ContentType = "text/html" };
			}
			catch (Exception ex)
			{
				return new ContentResult { Content = string.Format("<html><body><h1>Exception</h1><div>{0}</div></body></html>", ex), ContentType = "text/html" };
			}
		}

		/// <summary>
		/// Check we have been handed to a valid return destination
		/// </summary>
		/// <param name="returnUrl">Url to check</param>
		/// <returns>True if url valid, else false</returns>
		static private bool IsValidReturnUrl(string returnUrl)
		{
			return ServiceLocation.GetInstance<SamlFormsSettings>().WebViewSettings.IsValidReturnUrl(returnUrl);
		}

		/// <summary>
		/// Check what was passed back in from the inbound query string or form post and return
		/// a string encoded in the form the next stage of the saml flow will understand
		/// </summary>
		/// <param name="formData">Inbound query string or form post</param>
		/// <returns>String based encoded for the saml sps</returns>
		private static string GetPackedSamlData(NameValueCollection formData)
		{
			// try first handling a full saml response
			var samlResponse = formData["SAMLResponse"];
			if (!string.IsNullOrWhiteSpace(samlResponse))
			{
				var samlResult = new SamlWebViewResult { SamlResponse = string.Format("{0}{1}", "SAMLResponse", samlResponse) };
				return samlResult.ToWebViewResult();
			}

			// check for a saml artefact
			var samlArtefact = formData["SAMLart"];
			if (string.IsNullOrWhiteSpace(samlArtefact))
			{
				return string.Empty;
			}

			var samlArtResult = new SamlWebViewResult { SamlResponse = string.Format("{0}{1}", "SAMLart", samlArtefact) };
			return samlArtResult.ToWebViewResult();
		}

		/// <summary>
		/// Simple validation to check that a correct set of parameters have been passed in. 
		/// </summary>
		/// <param name="parameters">Asserted parameters.</param>
		/// <param name="validated">If return value is true, a processed set of parameters.</param>
		/// <param name="reason">If return value is false, why we failed.</param>
		/// <returns>true if the parameters look valid, false otherwise.</returns>
		/// <remarks>If true is returned, the output parameter validated is always set. If validated.Count is set to 0, outer authentication protocol is playing rendezvous only.
		/// Otherwise it contains parameters passed over the protocol.</remarks>
		private static bool TryValidateParameters(NameValueCollection parameters, out Dictionary<string, string> validated, out string reason)
		{
			validated = null;
			reason = null;
			if (parameters == null || parameters.HasKeys() == false)
			{
				return true;
			}

			var parameterKeys = new List<string>(parameters.AllKeys);

			// uri indicates native, no other parameters alowed
			if (parameterKeys.Contains(ReturnUriParamName))
			{
				if (parameterKeys.Contains(ContextParamName) || parameterKeys.Contains(IdParamName) || 
					parameterKeys.Contains(ReturnUrlParamName) || parameterKeys.Contains(PostParamName)|| parameterKeys.Contains(CsrfParamName))
				{
					reason = InvalidParameterSetsMessage;
					return false;
				}

				if (string.IsNullOrWhiteSpace(parameters[ReturnUriParamName]))
				{
					// Native supported indication parameter passed
					return true;		// "validated" will be null, just rendezvous the native caller
				}

				validated = new Dictionary<string, string> { { ReturnUriParamName, parameters[ReturnUriParamName] } };
				return true;
			}

			if( ! parameterKeys.Contains(ContextParamName) && ! parameterKeys.Contains(IdParamName) && ! parameterKeys.Contains(ReturnUrlParamName) && ! parameterKeys.Contains(PostParamName) && ! parameterKeys.Contains(CsrfParamName))
			{
				return true;			// none of the mandatory browser parameters, just rendezvous with generic redirect
			}

			if (parameterKeys.Contains(ContextParamName) == false || parameterKeys.Contains(IdParamName) == false || parameterKeys.Contains(ReturnUrlParamName) == false)
			{
				reason = MandatoryParameterMissingMessage;
				return false;
			}

			if (string.IsNullOrWhiteSpace(parameters[IdParamName]) || string.IsNullOrWhiteSpace(parameters[ReturnUrlParamName]))
			{
				reason = ParameterMustHaveValueMessage;
				return false;
			}

			// The fb_saml to fb_forms set.
			validated = new Dictionary<string, string>
			{
				{ ContextParamName, parameters[ContextParamName] },	// just pass back as is
				{ IdParamName, parameters[IdParamName] },			// just pass back as is
				{ ReturnUrlParamName, parameters[ReturnUrlParamName] }
			};

			// CSRF is optional, entire parameter pair must be omitted if not required
			if (parameterKeys.Contains(CsrfParamName) && !string.IsNullOrWhiteSpace(parameters[CsrfParamName]))
			{
				validated.Add(CsrfParamName, parameters[CsrfParamName]);
			}

			// POST & hash framgent are also optional, entire parameter pair must be omitted if not required
			if (parameterKeys.Contains(PostParamName) && !string.IsNullOrWhiteSpace(parameters[PostParamName]))
			{
				validated.Add(PostParamName, parameters[PostParamName]);
			}
			if (parameterKeys.Contains(HashFragmentParamName) && !string.IsNullOrWhiteSpace(parameters[HashFragmentParamName]))
			{
				validated.Add(HashFragmentParamName, parameters[HashFragmentParamName]);
			}

			return true;
		}

		/// <summary>
		/// Build a SAMLRequest relaystate for a set of parameters.
		/// Unpack the parameter set and build a string representing the state so we can
		/// unpack it on the way in the other side.
		/// </summary>
		/// <param name="parameters">parameters to encode in the relay state</param>
		/// <param name="relayStateHmac">hmac service for securing relay state</param>
		/// <remarks>If parameters has count of 0, returns null.</remarks>
		/// <returns>Encoded and secured base64 relaystate for use with the saml sps.</returns>
		public static string BuildRelayState(Dictionary<string, string> parameters, Hmac relayStateHmac)
		{
			if (relayStateHmac == null)
			{
				throw new ArgumentNullException("relayStateHmac");
			}
			if (parameters == null || parameters.Count == 0)
			{
				return null;
			}
			var sb = new StringBuilder();
			foreach (var key in parameters.Keys)
			{
				sb.AppendLine(string.Format("{0}={1}", key, parameters[key]));
			}

			return relayStateHmac.IntegrityProtectBytes(sb.ToString().Compress()).ToBase64();		// secured data (hmac+data) in base64
		}

		/// <summary>
		/// Unpack a secured base64 encoded relay state back into parameter set.
		/// </summary>
		/// <param name="encodedRelayState">number of parameters</param>
		/// <param name="relayStateHmac">hmac service for securing relay state</param>
		///  <remarks>If encodedRelayState has count of 0, returns null.</remarks>
		/// <returns>key value pair list</returns>
		public static Dictionary<string, string> DecodeRelayState(string encodedRelayState, Hmac relayStateHmac)
		{
			if(relayStateHmac == null)
			{
				throw new ArgumentNullException("relayStateHmac");
			}

			if (string.IsNullOrWhiteSpace(encodedRelayState))
			{
				return null;
			}

			byte[] decoded;
			if (relayStateHmac.IntegrityVerify(Convert.FromBase64String(encodedRelayState), out decoded) == false)
			{
				throw new ArgumentOutOfRangeException("encodedRelayState");
			}

			return decoded.Decompress()
				.Split(new[] { Environment.NewLine }, StringSplitOptions.None)
				.Where(l => string.IsNullOrWhiteSpace(l) == false)
				.Select(SplitLine)
				.Where(data => data.Length == 2)
				.ToDictionary(data => data[0], data => data[1]);
		}

		/// <summary>
		/// Helper to split a line of text around a = character.
		/// </summary>
		/// <param name="line">string to split</param>
		/// <returns>array representing left and right side of =, empty array if = not found.</returns>
		static string[] SplitLine(string line)
		{
			var separator = line.IndexOf("=", StringComparison.Ordinal);
			if (separator == -1)
			{
				return new string[0];
			}
			return new[] { line.Substring(0, separator), line.Substring(separator + 1) };
		}

		/// <summary>
		/// Build the result destination to send the user back to the webview after
		/// processing the private aspects of the saml request.
		/// </summary>
		/// <param name="parameters">parameters to encode in the relay state</param>
		/// <param name="samlResponse">packed saml response</param>
		/// <returns>Browser specific result package to delegate back to the embedded browserview</returns>
		private static ContentResult BuildBrowserResult(Dictionary<string, string> parameters, string samlResponse)
		{
			var returnUrl = HttpUtility.HtmlEncode(parameters[ReturnUrlParamName]);
			var identity = parameters[IdParamName];
			var context = HttpUtility.UrlEncode(parameters[ContextParamName]);
			var csrf = parameters.ContainsKey(CsrfParamName) ? parameters[CsrfParamName] : null;
			var hashFragment = parameters.ContainsKey(HashFragmentParamName) ? parameters[HashFragmentParamName] : null;

			return parameters.ContainsKey(PostParamName) == false || parameters[PostParamName].Equals("true", StringComparison.InvariantCulture) == false ?
				BuildBrowserRedirectResult(returnUrl, identity, context, csrf, hashFragment, samlResponse) :
				BuildBrowserAutoPostResult(returnUrl, identity, context, csrf, hashFragment, samlResponse);
		}

		/// <summary>
		/// Build the result destination to send the user back to the webview after
		/// processing the private aspects of the saml request when performing a redirect.
		/// </summary>
		/// <param name="returnUrl">fb_saml return Url</param>
		/// <param name="id">correlates XXX with web app expecitng ("_hf" || "_rt")</param>
		/// <param name="context">bound context of calling fb_form</param>
		/// <param name="csrf">optional what of CSRF prevention using bound context</param>
		/// <param name="hashFragment">optinal hash fragement to apply to the returnUrl</param>
		/// <param name="samlResponse">resulting asserted saml from challenge</param>
		/// <returns>ContentResult</returns>
		private static ContentResult BuildBrowserRedirectResult(string returnUrl, string id, string context, string csrf, string hashFragment, string samlResponse)
		{
			var target = string.Format(BrowserRedirectLocationTemplate, returnUrl, context, HttpUtility.UrlEncode(id), samlResponse);
			if (csrf != null)
			{
				target += string.Format("&{0}={1}", CsrfParamName, HttpUtility.UrlEncode(csrf));
			}
			if (hashFragment != null)
			{
				target += string.Format("&{0}={1}", HashFragmentParamName, HttpUtility.UrlEncode(hashFragment));
			}

			return new ContentResult { Content = string.Format(BrowserReturnToFormsTemplate, HttpUtility.JavaScriptStringEncode(target)), ContentType = "text/html" };
		}

		/// <summary>
		/// Build the result destination to send the user back to the webview after
		/// processing the private aspects of the saml request when performing an auto form POST.
		/// </summary>
		/// <param name="returnUrl">fb_saml return Url</param>
		/// <param name="id">correlates XXX with web app expecitng ("_hf" || "_rt")</param>
		/// <param name="context">bound context of calling fb_form</param>
		/// <param name="csrf">optional what of CSRF prevention using bound context</param>
		/// <param name="hashFragment">optional hash fragement to apply to the returnUrl</param>
		/// <param name="samlResponse">resulting asserted saml from challenge</param>
		/// <returns>ContentResult</returns>
		private static ContentResult BuildBrowserAutoPostResult(string returnUrl, string id, string context, string csrf, string hashFragment, string samlResponse)
		{
			var postTemplate = new StringBuilder(string.Format(BrowserAutoPostReturnToFormsStartTemplate, returnUrl));
			postTemplate.AppendLine(string.Format(BrowserAutoPostParameterTemplate, ContextParamName, context));
			postTemplate.AppendLine(string.Format(BrowserAutoPostParameterTemplate, HttpUtility.HtmlEncode(id), HttpUtility.HtmlAttributeEncode(samlResponse)));

			if (csrf != null)
			{
				postTemplate.AppendLine(string.Format(BrowserAutoPostParameterTemplate, CsrfParamName, HttpUtility.HtmlEncode(csrf)));
			}

			if (hashFragment != null)
			{
				postTemplate.AppendLine(string.Format(BrowserAutoPostParameterTemplate, HashFragmentParamName, HttpUtility.HtmlEncode(hashFragment)));
			}

			postTemplate.Append(BrowserAutoPostReturnToFormEndTemplate);

			return new ContentResult { Content = postTemplate.ToString(), ContentType = "text/html" };
		}
	}
}
