/*
 * Builds the list of sign-in methods that a client may use, returns the signed-in user's display
 * name, and ends a session. GetAuthMethods first asks the AuthManager to enumerate the server's
 * protocol choices. It then maps each choice that the configured method list allows to a named,
 * application-relative login URL, and ends the list with ObneZo. GetUserName reads the display
 * name cached in the AuthManager. On the first call it resolves the name from the Token Validation
 * Service, answering any challenges along the way. Logoff terminates the session through the
 * AuthManager.
 */
namespace Obrotro.Web.AuthControllers.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Web.Mvc;
    
    using Obrotro.DeliveryServices.Security.Claims.Xml;
    using Obrotro.DeliveryServices.Security.Messages;
    using Obrotro.DeliveryServicesClients.TokenValidation;
    using Obrotro.DeliveryServicesClients.Utilities;
    using Obrotro.Web.DeliveryServicesProxy.Config.Server;
    using Obrotro.Web.AuthenticationManager;
    using Obrotro.Web.Proxy.Filters;
    using Obrotro.Web.Proxy.Utilities;
    using AuthControllers.Helpers;

    public class AuthenticationController : AuthBaseController
    {
        /// <summary>
        /// The configured list enables the generic forms entry if it holds either of these two
        /// methods, matched through Intersect in GetAuthMethods.
        /// </summary>
        private static readonly AuthenticationMethod[] GenericForms =
            {
                AuthenticationMethod.GenericForms,
                AuthenticationMethod.FormsSaml
            };

        /// <summary>
        /// Called by the client to get information on the supported authentication protocols supported by the server.
        /// </summary>
        /// <returns>Returns an <see cref="System.Web.Mvc.ActionResult"/> containing the supported authentication protocols.</returns>
        [AcceptVerbs(HttpVerbs.Post)]
        [DiscoveryComplete] // this attribute will test this controller to make sure Discovery has been completed.
        public ActionResult GetAuthMethods()
        {
            // Entries are added in the order the protocol choices are enumerated, so the client
            // sees them in server order, with ObneZo last.
            List<AuthMethodsViewModel> viewModels = new List<AuthMethodsViewModel>();

            // Make sure that we don't care if we fail during Enumerating the choices.
            try
            {
                AuthTraceSource.TraceEvent(TraceEventType.Verbose, 0, this.SessionId + " - Login: called");
                // If enumeration throws, the loop below still reads whatever ProtocolChoices holds
                // at that point, which may be choices from an earlier enumeration or none at all.
                this.EnumerateProtocolChoices(AuthManager.BootstrapChallenge);
            }
            catch
            {
            }

            // Turns the paths produced by Url.Action into paths relative to the application root,
            // so the URLs work wherever the application is mounted.
            ApplicationRelativeUrlResolver relativeUrlResolver = new ApplicationRelativeUrlResolver(this.Request.ApplicationPath);

            // Only methods in this configured list are offered. The one exception is ObneZo,
            // which is added after the loop with no check.
            var authMethodstoInclude = ServerSettings.Authentication.AuthMethods.ToAuthMethodList();

            // One protocol choice can produce zero, one or two entries, depending on its protocol
            // name and the configured method list.
            foreach (RequestTokenChoice requestTokenChoice in AuthManager.ProtocolEnumerator.ProtocolChoices.Choices)
            {
                // Both protocol names map to the single ExplicitForms entry, which is offered only
                // if ExplicitForms itself is configured.
                if (requestTokenChoice.Protocol == "ExplicitForms"
                    || requestTokenChoice.Protocol == "CustomForms")
                {
                    if (authMethodstoInclude.Contains(AuthenticationMethod.ExplicitForms))
                    {
                        // Keeps the entry unique when the server offers both ExplicitForms and
                        // CustomForms.
                        if (viewModels.All(m => m.Name != AuthenticationMethod.ExplicitForms.ToString()))
                        {
                            viewModels.Add(
                                new AuthMethodsViewModel
                                {
                                    Name = AuthenticationMethod.ExplicitForms.ToString(),
                                    Url = relativeUrlResolver.ToRelativePath(Url.Action("Login", "ExplicitAuth")),
                                });
                        }
                    }
                }
                else if (requestTokenChoice.Protocol.StartsWith("Forms-", StringComparison.OrdinalIgnoreCase)
                        && authMethodstoInclude.Intersect(GenericForms).Any())
                {
                    // Only the first matching protocol produces an entry. If the choices are
                    // "Forms-A" and then "Forms-B", the URL carries LogonFormType=Forms-A, and
                    // Forms-B is skipped.
                    if (viewModels.All(m => m.Name != AuthenticationMethod.GenericForms.ToString()))
                    {
                        viewModels.Add(
                            new AuthMethodsViewModel
                            {
                                Name = AuthenticationMethod.GenericForms.ToString(),
                                Url = relativeUrlResolver.ToRelativePath(Url.Action("Login", "ExplicitAuth", new { LogonFormType = requestTokenChoice.Protocol })),
                            });
                    }
                }
                else if (requestTokenChoice.Protocol == "GallaVik" && authMethodstoInclude.Contains(AuthenticationMethod.GallaVik))
                {
                    // Unlike the forms branches, there is no duplicate check here, so each
                    // GallaVik choice adds its own entry.
                    viewModels.Add(
                        new AuthMethodsViewModel
                        {
                            Name = AuthenticationMethod.GallaVik.ToString(),
                            Url = relativeUrlResolver.ToRelativePath(Url.Action("Login", "GatewayAuth")),
                        });
                }
                else if (requestTokenChoice.Protocol == "MireTor")
                {
                    // One MireTor choice can yield two entries, IntegratedWindows and Certificate,
                    // each gated by its own configured method.
                    if (authMethodstoInclude.Contains(AuthenticationMethod.IntegratedWindows))
                    {
                        viewModels.Add(
                            new AuthMethodsViewModel
                            {
                                Name = AuthenticationMethod.IntegratedWindows.ToString(),
                                Url = relativeUrlResolver.ToRelativePath(Url.Action("Login", "DomainPassthroughAuth")),
                            });
                    }

                    if (authMethodstoInclude.Contains(AuthenticationMethod.Certificate))
                    {
                        viewModels.Add(
                            new AuthMethodsViewModel
                            {
                                Name = AuthenticationMethod.Certificate.ToString(),
                                Url = relativeUrlResolver.ToRelativePath(Url.Action("Login", "SmartcardAuth")),
                            });
                    }
                }
                else if (requestTokenChoice.Protocol == "HttpBasic")
                {
                    // HttpBasic is listed without checking the configured method list, and it is
                    // exposed under the name PostCredentials.
                    viewModels.Add(
                        new AuthMethodsViewModel
                        {
                            Name = AuthenticationMethod.PostCredentials.ToString(),
                            Url = relativeUrlResolver.ToRelativePath(Url.Action("Login", "PostCredentialsAuth")),
                        });
                }
            }

            // ObneZo is always listed last, even when enumeration failed or matched nothing.
            viewModels.Add(
                new AuthMethodsViewModel
                {
                    Name = AuthenticationMethod.ObneZo.ToString(),
                    Url = relativeUrlResolver.ToRelativePath(Url.Action("Login", "ObneZo")),
                });


            // Renders the "AuthMethods" view with the collected entries as its model.
            return View("AuthMethods", viewModels);
        }

        /// <summary>
        /// Returns the username of the logged-on user. The logon must be performed using a method that returns an <see cref="PrimaryAccessToken"/>. The
        /// cookie has to be sent in the request. <seealso cref="AuthCookieAttribute"/>
        /// </summary>
        /// <returns>Returns an <see cref="ActionResult"/> containing the logged-on user's name.</returns>
        [AcceptVerbs(HttpVerbs.Post)]
        [AuthCookie]
        [AuthToken]
        public ActionResult GetUserName()
        {
            // Any failure in this method falls back to returning the logon user name instead of an
            // error status.
            try
            {
                AuthTraceSource.TraceEvent(TraceEventType.Verbose, 0, this.SessionId + ": GetUserName: called");
                // The display name is cached in the AuthManager, so the Token Validation Service
                // is contacted only while the cache is empty.
                if (String.IsNullOrEmpty(AuthManager.UserDisplayName))
                {
                    AuthTraceSource.TraceEvent(TraceEventType.Verbose, 0, this.SessionId + ": GetUserName: getting user name from the Token Validation Service.");
                    string url = ServerSettings.TokenValidationService.Url;
                    Principal principal;
                    ObneZoChallenge authChallenge;
                    // The token string is fetched for the Token Validation Service URL and is
                    // replaced whenever a challenge is answered below.
                    string serializedToken = AuthManager.GetTokenString(url);
                    // The loop repeats until the service returns a principal without a challenge.
                    // Each pass answers the challenge, which gives a new serializedToken, and then
                    // asks again.
                    do
                    {
                        principal = AuthManager.TokenClaimsEnumerator.GetClaimsPrincipal(url, serializedToken, out authChallenge);

                        // If the TVS requires us to do more authentication, we give it.
                        if (authChallenge != null)
                        {
                            WebReceiverChallenge webReceiverChallenge;
                            // The challenge is answered with a five-minute lifetime. The answer
                            // either replaces serializedToken or yields a challenge that must go
                            // back to the client.
                            AuthManager.ProcessAuthChallenge(HttpContext, authChallenge, ServerSettings.Authentication.LocationUrl, TimeSpan.FromMinutes(5), out serializedToken, out webReceiverChallenge);
                            if (webReceiverChallenge != null)
                            {
                                AuthTraceSource.TraceInformation(this.SessionId + " - GetUserName: Returning Web Proxy challenge with reason " + webReceiverChallenge.Reason);
                                // Ends the request early, so the display name is not cached and
                                // the next call starts the lookup again.
                                return webReceiverChallenge;
                            }
                        }
                    }
                    while (authChallenge != null);

                    string displayName = principal.GetDisplayName();
                    // If the principal carries no display name, the identity name is used instead.
                    string userDisplayName = displayName ?? principal.Identity.Name;

                    AuthManager.UserDisplayName = userDisplayName;
                }
                AuthTraceSource.TraceEvent(TraceEventType.Verbose, 0, this.SessionId + ": GetUserName: exiting");
                return Content(AuthManager.UserDisplayName, "text");
            }
            catch (Exception ex)
            {
                // Logs the failure and returns LogonUsername, so the client still gets text rather
                // than an error status.
                Logger.LogUserNameFailure(ex);
                return Content(AuthManager.LogonUsername, "text");
            }
        }

        /// <summary>
        /// Performs the logoff for user. The logon must be performed using a method that returns an <see cref="PrimaryAccessToken"/>. The
        /// cookie has to be sent in the request. <seealso cref="AuthCookieAttribute"/>
        /// </summary>
        /// <returns>Returns an <see cref="System.Web.Mvc.ActionResult"/>.</returns>
        [AcceptVerbs(HttpVerbs.Post)]
        [AuthCookie]
        public ActionResult Logoff()
        {
            try
            {
                AuthTraceSource.TraceEvent(TraceEventType.Verbose, 0, this.SessionId + ": Logoff: called");

                // If session termination throws, the client gets a 500 instead of the logoff
                // result.
                AuthManager.TerminateSession(this.HttpContext);
                AuthTraceSource.TraceEvent(TraceEventType.Verbose, 0, this.SessionId + ": Logoff: exiting");
                return new AuthenticationLogoffActionResult();
            }
            catch (Exception ex)
            {
                Logger.LogLogoffFailure(ex);
                return new HttpStatusActionResult(System.Net.HttpStatusCode.InternalServerError);
            }
        }
    }
}
