/*
 * Serves a test page that runs the Athena OpenID Connect code flow from start to finish. A GET
 * redirects to the relying-party web view controller with query values that point its result back
 * here. The POST that follows carries the authorization code, which the Athena manager turns into
 * an authentication result. The outcome, the user's identity and the claims are written as a small
 * HTML page, and any exception is shown on such a page instead of propagating.
 */
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.Conversation;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.Properties;
using Obrotro.DeliveryServices.Mvc.Controllers;
using Obrotro.DeliveryServices.Mvc.Route;
using Obrotro.DeliveryServices.ServiceLocator;

using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;

namespace  Obrotro.DeliveryServices.Authentication.Cloud.Forms.Controllers
{
    /// <summary>
    /// This is a test page for Athena OpenID Connect authentication.
    /// </summary>
    [ValidateInput(false)]
    [SessionState(SessionStateBehavior.Required)]
    public class CloudOidcTestController : BaseMvcController
    {
        /// <summary>
        /// Route values and hint that GetTestAddress uses to build this action's own absolute URL,
        /// which becomes the return address of the test flow.
        /// </summary>
        private const string ControllerName = "CloudOidcTest";
        private const string TestActionName = "Test";
        private const string TestUrlHint = "Oidc:TestPage";
        
        private AthenaOidcManager AthenaOidcManager { get; set; }

        public CloudOidcTestController()
        {
            // Resolved by the same registration name that the relying-party controller uses.
            AthenaOidcManager = ServiceLocation.GetInstance<AthenaOidcManager>("CloudAthenaOidcManager");
        }

        [AcceptVerbs(HttpVerbs.Get | HttpVerbs.Post)]
        public async Task<ActionResult> Test()
        {
            try
            {
                // Any GET starts a new flow; the only other verb accepted is POST, which is
                // treated as the returning response.
                if (Request.HttpMethod.Equals(HttpVerbs.Get.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    // Start an Athena authentication request. We are effectively emulating a request from the local auth web page.
                    return StartRequest();
                }

                // Complete the Athena authentication response.
                string webviewResult = Request.Unvalidated.Form["code"];

                // A missing or blank code throws, and the catch below turns that into the
                // exception page.
                if (String.IsNullOrWhiteSpace(webviewResult))
                {
                    throw new NullReferenceException(Resources.OidcTestOidcResponseNotFound);
                }

                AthenaOidcResult athenaResult = await AthenaOidcManager.ProcessWebViewResponse(webviewResult).ConfigureAwait(false);

                // A null result and a null authentication result both fall back to a generic
                // failure page; the status is shown only when a result exists but is not a
                // success.
                if (athenaResult == null || athenaResult.AuthenticationResult == null)
                {
                    return new ContentResult { Content = "<html><body><h1>OpenID Connect Failed</h1><div>Unexpected Error</div></body></html>", ContentType = "text/html" };
                }

                if (!athenaResult.AuthenticationResult.IsSuccess())
                {
                    return new ContentResult { Content = string.Format("<html><body><h1>OpenID Connect Failed</h1><div>Error: {0}</div></body></html>", HttpUtility.HtmlEncode(athenaResult.AuthenticationResult.AuthenticationStatus.ToString())), ContentType = "text/html" };
                }

                // Only ExtendedUserInfo carries directory attributes, so any other user info type
                // is reported as an error.
                var userInfo = athenaResult.AuthenticationResult.UserInfo as ExtendedUserInfo;

                if (userInfo == null)
                {
                    return new ContentResult { Content = "<html><body><h1>OpenID Connect Failed</h1><div>Unexpected Error: User Info was of wrong type.</div></body></html>", ContentType = "text/html" };
                }
                
                // Falls back to the user identity when there are no directory attributes or no
                // displayName entry; for example, attributes holding only homePhone show the
                // identity as the name.
                string displayName = userInfo.DirectoryAttributes != null && userInfo.DirectoryAttributes.ContainsKey(ConversationExtensions.DisplayNameDirectoryName) ?
                    userInfo.DirectoryAttributes[ConversationExtensions.DisplayNameDirectoryName] : userInfo.UserIdentity;

                StringBuilder htmlContent = new StringBuilder();

                htmlContent.Append("<html><body><h1>OpenID Connect Successful</h1>");
                // Every value taken from the result is HTML-encoded before it goes into the page.
                htmlContent.Append(String.Format("<h2>User: {0}</h2>", HttpUtility.HtmlEncode(displayName)));
                htmlContent.Append(String.Format("<div>Identity: {0}</div><div>Id: {1}</div>", HttpUtility.HtmlEncode(userInfo.UserIdentity), HttpUtility.HtmlEncode(userInfo.UserSecurityIdentifier)));
                htmlContent.Append("<h2>Claims</h2>");

                foreach (var claim in athenaResult.Principal.Claims)
                {
                    htmlContent.Append(String.Format("<div>Type: {0} Value:{1}</div>", HttpUtility.HtmlEncode(claim.Type), HttpUtility.HtmlEncode(claim.Value)));
                }

                htmlContent.Append("</body></html>");

                return new ContentResult { Content = htmlContent.ToString(), ContentType = "text/html" };
            }
            catch (Exception ex)
            {
                // Exceptions from any step, including the code check above, end up here and are
                // shown with their full text, HTML-encoded.
                return new ContentResult { Content = String.Format("<html><body><h1>Exception</h1><div>{0}</div></body></html>", HttpUtility.HtmlEncode(ex.ToString())), ContentType = "text/html" };
            }
        }

        /// <summary>
        /// Start an emulated page context i.e. redirect to the Athena OIDC Web View Controller.
        /// </summary>
        private ActionResult StartRequest()
        {
            string testAddress = GetTestAddress().ToString();
            // Appends a query to the relying-party web view address: _cx empty, _id set to code,
            // _ps set to true and _rt set to the URL-encoded test address.
            string redirect = String.Format("{0}?{1}=&{2}={3}&{4}=true&{5}={6}", CloudWebViewController.GetWebViewAddress(HttpContext, CloudOidcRelyingPartyController.ControllerName), "_cx", "_id", "code", "_ps", "_rt", HttpUtility.UrlEncode(testAddress));
            return CloudWebViewController.GetRedirectActionResult(redirect);
        }

        /// <summary>
        /// Gets the test action URL address i.e. our current address.
        /// </summary>
        /// <returns></returns>
        private Uri GetTestAddress()
        {
            // The resolver gets the current request and its route data so it can resolve the
            // controller and action values against this request.
            var mvcRouteResolver = new MvcAbsoluteRouteResolver(new RequestContext { HttpContext = HttpContext, RouteData = RouteTable.Routes.GetRouteData(this.HttpContext) });
            string testAddress = mvcRouteResolver.ResolveRoute(new RouteValueDictionary(new Dictionary<string, object> { { "controller", ControllerName }, { "action", TestActionName } }), TestUrlHint);

            Uri testUri;
            // Returns null when the resolved text is not an absolute URI.
            return Uri.TryCreate(testAddress, UriKind.Absolute, out testUri) ? testUri : null;
        }
    }
}
