/*
 * Acts as the SAML service provider for the web view flow. It fills in CloudWebViewController's
 * three hooks with the CloudSamlFormsManager instance and also serves SP metadata.
 * StartAuthentication sends the user to the identity provider by a POST page or by redirect,
 * depending on the configured binding. The two form-reading hooks take the SAMLResponse or SAMLart
 * field and the RelayState from the returning request. Metadata gives the metadata builder the
 * absolute URL of the ConsumeAssertion action on this controller.
 */
using System;
using System.Collections.Specialized;
using System.Web.Mvc;
using System.Web.Routing;
using Obrotro.DeliveryServices.Authentication.Saml20;
using Obrotro.DeliveryServices.Authentication.Saml20.Models;
using Obrotro.DeliveryServices.Authentication.Saml20.Metadata;
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
using Obrotro.DeliveryServices.Mvc.Route;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.Controllers
{
    /// <summary>
    /// CWC Service Provider.
    /// </summary>
    [ValidateInput(false)]
    [SessionState(System.Web.SessionState.SessionStateBehavior.Disabled)]
    public class CloudServiceProviderController : CloudWebViewController
    {
        #region Public Constants

        /// <summary>
        /// The controller name
        /// </summary>
        public const string ControllerName = "CloudServiceProvider";

        #endregion

        #region Private Properties

        private SamlManager SamlManager { get; set; }

        #endregion

        #region Contructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CloudServiceProviderController"/> class.
        /// </summary>
        public CloudServiceProviderController()
        {
            SamlManager = ServiceLocation.GetInstance<SamlManager>("CloudSamlFormsManager");
        }

        #endregion

        #region Action Methods

        /// <summary>
        /// Gets the required metadata.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Metadata()
        {
            var acsResolver = new MvcAbsoluteRouteResolver(ControllerContext.RequestContext);
            // The route hint is "CloudServiceProvider.ConsumeAssertion", built from the two
            // constants.
            var acs = acsResolver.ResolveRoute(new RouteValueDictionary
            {
                { "action", AssertionConsumerActionName },
                { "controller", ControllerName }
            },
            string.Format("{0}.{1}", ControllerName, AssertionConsumerActionName));

            // Served with the SAML metadata media type rather than plain XML.
            return new ContentResult { Content = ServiceProviderMetadataBuilder.GetServiceProviderMetadata(SamlManager, acs), ContentType = "application/samlmetadata+xml" };
        }

        #endregion

        protected override ActionResult StartAuthentication(string relayState)
        {
            // The binding in use must have its address set; if the POST address or the redirect
            // address is missing, a localized error page is shown instead of starting a login.
            if (((SamlManager.Settings.IdentityProvider.SingleSignOnService.IsPostBinding() == true)
                    && (SamlManager.Settings.IdentityProvider.SingleSignOnService.PostAddress == null))
                || ((SamlManager.Settings.IdentityProvider.SingleSignOnService.IsRedirectBinding()
                    && (SamlManager.Settings.IdentityProvider.SingleSignOnService.RedirectAddress == null))))
            {
                return RenderWebViewError("CloudForms:SamlErrorIdPNotConfigured");
            }

           // Any binding that is not redirect, POST included, gets the HTML page the manager
           // builds for the request.
           if (SamlManager.Settings.IdentityProvider.SingleSignOnService.IsRedirectBinding() == false)
            {
                var content = SamlManager.GetSamlRequestPostPage(relayState);
                return new ContentResult { Content = content, ContentType = "text/html" };
            }

           // With redirect binding, the relay state travels inside the redirect URI the manager
           // builds.
           return new RedirectResult(SamlManager.CreateSamlAuthenticationRequestRedirectUri(relayState).ToString());
        }

        protected override string GetFormsResponseData(NameValueCollection formData)
        {
            // SAMLResponse is checked before SAMLart. The field name is prefixed to the value, so
            // a response "PHNhbWw..." becomes "SAMLResponsePHNhbWw..." and an artifact "AAQA..."
            // becomes "SAMLartAAQA...".
            var response = formData["SAMLResponse"];
            if (string.IsNullOrWhiteSpace(response) == false)
            {
                return (new SamlWebViewResult
                {
                    SamlResponse = string.Format("{0}{1}", "SAMLResponse", response)
                }).ToWebViewResult();
            }
            var artifact = formData["SAMLart"];
            if (string.IsNullOrWhiteSpace(artifact) == true)
            {
                // When neither field is present, an empty string is handed back to the base flow
                // as the response data.
                return string.Empty;
            }

            return (new SamlWebViewResult
            {
                SamlResponse = string.Format("{0}{1}", "SAMLart", artifact)
            }).ToWebViewResult();
        }

        protected override string GetRelayState(NameValueCollection formData)
        {
            // Null when RelayState is absent; the base ConsumeAuthenticationResponse treats that
            // as a native call and skips relay-state decoding.
            return formData["RelayState"];
        }
    }
}
