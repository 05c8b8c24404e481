using System;
using System.Linq;
using System.Net;
using System.Security.Claims;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using Obrotro.DeliveryServices.Authentication.Forms.Template.RequirementAPI;
using Obrotro.DeliveryServices.Authentication.Saml20.Forms.Properties;
using Obrotro.DeliveryServices.Mvc.Controllers;
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
using Obrotro.DeliveryServices.Mvc.Route;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.Authentication.Saml20.Forms.Controllers
{
	/// <summary>
	/// Controller to run the test page. This will normally be disabled.
	/// </summary>
	[ValidateInput(false)]
	[SessionState(System.Web.SessionState.SessionStateBehavior.Required)]
	public class SamlTestController : BaseMvcController
	{
		private const string FormName = "SamlTest";
		private const string ControllerName = "SamlTest";
		private const string TestActionName = "Test";
		private const string TestUrlHint = "Saml:TestPage";

		public SamlTestController()
		{
			SamlManager = ServiceLocation.GetInstance<SamlManager>("SamlFormsManager");
		}

		/// <summary>
		/// Gets and sets the registered SamlManager instance.
		/// </summary>
		private SamlManager SamlManager { get; set; }
		/// <summary>
		/// Inbound saml response data from the browser. Display the data from the
		/// saml response in a local web browser window so you can see what is going on.
		/// </summary>
		/// <returns></returns>
		[AcceptVerbs(HttpVerbs.Get | HttpVerbs.Post)]
		public ActionResult Test()
		{
			try
			{
				if (Request.HttpMethod.Equals(HttpVerbs.Get.ToString(), StringComparison.OrdinalIgnoreCase))
				{
					return StartRequest();
				}
				var packedSamlData = Request.Unvalidated.Form["SAMLResponse"];
				if (string.IsNullOrWhiteSpace(packedSamlData))
				{
					throw new NullReferenceException(Resources.SamlTestSamlResponseNotFound);
				}

				var samlResult = SamlManager.ProcessPackedSamlData(packedSamlData);
				if (samlResult == null)
				{
					// a null result means that the browser redirected to us without a valid FAS generated SAML response.
					// Abort with a 403.
					return new HttpStatusCodeResult(HttpStatusCode.Forbidden);
				}
				var result = ServiceLocation.GetInstance<FormsTemplateEngine>().RenderTemplate(FormName,
					LocaliserConsumerAttribute.ParseUserLanguages(Request.UserLanguages),
					new { samlResult.Name, samlResult.Assertion, Claims = samlResult.Identity.Claims.Select(claim => claim.ToString()).ToList() }, null);

				return new ContentResult { Content = result.InnerXml, ContentType = "text/html" };
			}
			catch (Exception ex)
			{
				return new ContentResult { Content = string.Format("<html><body><h1>Exception</h1><div>{0}</div></body></html>", ex), ContentType = "text/html" };
			}
		}

		/// <summary>
		/// Cause the browser to start the singon request.
		/// </summary>
		/// <remarks>Should only be used for local debug scenarios within this file.</remarks>
		/// <returns></returns>
		private ActionResult StartRequest()
		{
			return new RedirectResult(String.Format("{0}?{1}=&{2}={3}&{4}=true&{5}={6}",
				ServiceProviderController.GetWebViewAddress(HttpContext),
				ServiceProviderController.ContextParamName,
				ServiceProviderController.IdParamName,
				"SAMLResponse",
				ServiceProviderController.PostParamName,
				ServiceProviderController.ReturnUrlParamName,
				HttpUtility.UrlEncode(GetTestAddress().ToString())));
		}

		/// <summary>
		/// Resolve the Saml test endpoint using route resolution and read in some values from 
		/// the view config.
		/// </summary>
		/// <returns></returns>
		private Uri GetTestAddress()
		{
			var instance = new MvcAbsoluteRouteResolver(new RequestContext
			{
				HttpContext = HttpContext,
				RouteData = RouteTable.Routes.GetRouteData(HttpContext)
			});

			var uriString = instance.ResolveRoute(new RouteValueDictionary
			{
				{"controller", ControllerName},
				{"action", TestActionName}
			}, TestUrlHint);

			Uri uri;
			if (Uri.TryCreate(uriString, UriKind.Absolute, out uri) == false)
			{
				return null;
			}

			return uri;
		}
	}
}
