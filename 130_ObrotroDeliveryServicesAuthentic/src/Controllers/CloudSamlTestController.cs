/*
 * Lets the cloud SAML login be exercised end to end, with the outcome shown in the browser. A GET
 * to Test redirects to the service provider's WebView address and asks it to post the SAML
 * response back to this same Test action. That POST carries a SAMLResponse form field, which the
 * named SAML manager unpacks. A result is rendered through the CloudSamlTest template with its
 * name, assertion and claims. A null result gives 403, and any exception becomes a plain HTML page
 * holding the encoded exception text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Claims;
using System.Web;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using Obrotro.DeliveryServices.Authentication.Forms.Template.RequirementAPI;
using Obrotro.DeliveryServices.Authentication.Saml20;
using Obrotro.DeliveryServices.Authentication.Saml20.Models;
using Obrotro.DeliveryServices.Mvc.Controllers;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.Properties;
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
using Obrotro.DeliveryServices.Mvc.Route;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.Controllers
{
    [ValidateInput(false)]
    [SessionState(System.Web.SessionState.SessionStateBehavior.Required)]
    public class CloudSamlTestController : BaseMvcController
    {
        /// <summary>
        /// Form name for template engine to find the html template
        /// </summary>
        private const string FormName = "CloudSamlTest";

        /// <summary>
        /// Controller name to route to
        /// </summary>
        private const string ControllerName = "CloudSamlTest";

        /// <summary>
        /// Action name and route hint used by GetTestAddress to build the absolute return URL sent
        /// to the web view.
        /// </summary>
        private const string TestActionName = "Test";
        private const string TestUrlHint = "Saml:TestPage";

        private SamlManager SamlManager { get; set; }

        public CloudSamlTestController()
        {
            // Uses the same named registration as CloudServiceProviderController, so the test
            // checks responses with that controller's settings.
            SamlManager = ServiceLocation.GetInstance<SamlManager>("CloudSamlFormsManager");
        }

        /// <summary>
        /// Test action
        /// </summary>
        /// <returns>Action result</returns>
        [AcceptVerbs(HttpVerbs.Post | HttpVerbs.Get)]
        public ActionResult Test()
        {
            try
            {
                // The HTTP method picks the phase: GET starts the round trip, and any other verb
                // the attribute allows, which is only POST, is treated as the returning response.
                if (Request.HttpMethod.Equals(HttpVerbs.Get.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    return StartRequest();
                }

                // Read through Unvalidated so ASP.NET request validation is not applied to this
                // field.
                var packedSamlData = Request.Unvalidated.Form["SAMLResponse"];
                if (string.IsNullOrWhiteSpace(packedSamlData))
                {
                    // Thrown rather than returned so that the catch below shows the missing-field
                    // message on the exception page.
                    throw new NullReferenceException(Resources.SamlTestSamlResponseNotFound);
                }

                var samlResult = SamlManager.ProcessPackedSamlData(packedSamlData);
                if (samlResult == null)
                {
                    // The manager gave no result for the posted data, so the request is refused
                    // with 403.
                    return new HttpStatusCodeResult(HttpStatusCode.Forbidden);
                }

                var webViewContent =
                    ServiceLocation.GetInstance<FormsTemplateEngine>()
                        .RenderTemplate(
                            FormName,
                            LocaliserConsumerAttribute.ParseUserLanguages(Request.UserLanguages),
                            new
                            {
                                Name = samlResult.Name,
                                Assertion = samlResult.Assertion,
                                IssuedClaims = samlResult.Identity.Claims.Select(claim => claim.ToString()).ToList()
                            });

                // The template engine returns an XML document; its InnerXml becomes the HTML body.
                return new ContentResult { Content = webViewContent.InnerXml, ContentType = "text/html" };

            }
            catch (Exception exception)
            {
                // HtmlEncode keeps the exception text from being read as markup.
                return new ContentResult { Content = string.Format("<html><body><h1>Exception</h1><div>{0}</div></body></html>", HttpUtility.HtmlEncode(exception.ToString())), ContentType = "text/html" };
            }
        }

        /// <summary>
        /// Starts the request.
        /// </summary>
        /// <returns></returns>
        private ActionResult StartRequest()
        {
            // Ask CWC to do the login of the user and return back the SAML response.
            var query = string.Format(
                        "{0}?{1}=&{2}={3}&{4}=true&{5}={6}",
                        CloudWebViewController.GetWebViewAddress(HttpContext, CloudServiceProviderController.ControllerName),
                        CloudWebViewController.ContextParamName,
                        CloudWebViewController.IdParamName,
                        "SAMLResponse",
                        CloudWebViewController.PostParamName,
                        CloudWebViewController.ReturnUrlParamName,
                        HttpUtility.UrlEncode(GetTestAddress().ToString()));
            // The query leaves _cx empty, sets _id to SAMLResponse and _ps to true, and puts the
            // URL-encoded test URL in _rt. An example is
            // ".../WebView?_cx=&_id=SAMLResponse&_ps=true&_rt=https%3a%2f%2fhost%2f...%2fTest".
            // The web view then auto-posts the response back to _rt in a field named after _id,
            // which is the SAMLResponse field Test reads.
            return new RedirectResult(query);
        }

        /// <summary>
        /// Resolves the absolute URL of this controller's Test action from the current request's
        /// route data.
        /// </summary>
        private Uri GetTestAddress()
        {
            var resolver = new MvcAbsoluteRouteResolver(new System.Web.Routing.RequestContext
            {
                HttpContext = HttpContext,
                RouteData = System.Web.Routing.RouteTable.Routes.GetRouteData(HttpContext)
            });
            var urlPath = resolver.ResolveRoute(
                new System.Web.Routing.RouteValueDictionary(
                    new Dictionary<string, object>
                    {
                        {"controller", ControllerName},
                        {"action", TestActionName},
                    }),
                TestUrlHint);

            Uri result;
            // Gives null when the resolved path is not an absolute URI.
            return !Uri.TryCreate(urlPath, UriKind.Absolute, out result) ? null : result;
        }
    }
}
