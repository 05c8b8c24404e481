using System;
using System.Net;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.Security.ObneZo.SessionManager;
using Obrotro.DeliveryServices.Security.Claims.Specializations;
using Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers;

namespace Obrotro.DeliveryServices.ResourcesCommon.Web.ControllerAspects
{
    /// <summary>
    /// This attribute class helps handling authentication issue for requests with session manager.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    public class SessionManagerAuthenticationAttribute : BaseSessionManagersAuthenticationAttribute
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        /// <summary>
        /// This method is called when the action of the controller that has this attribute has been executed.
        /// Overrides the method from the base class <see cref="BaseSessionManagersAuthenticationAttribute"/>.
        /// This is currently used only to handle authentication issue for requests.
        /// </summary>
        /// <param name="filterContext">This context is used to access the request context and related information.</param>
        public override void OnActionExecuted(ActionExecutedContext filterContext)
        {
            // When the feature is disabled, exceptions pass through untouched to the normal error
            // handling.
            if (!IsEnabled)
            {
                Tracer.WriteVerbose("[SessionManagerAuthenticationAttribute] Anonymous prelaunch feature disabled.");
                return;
            }

            // Without trusted issuers nothing is intercepted. A null settings object is treated
            // the same way as an empty issuer list.
            if (SessionManagerSettings?.TrustedIssuers == null ||
                SessionManagerSettings.TrustedIssuers.Count <= 0)
            {
                Tracer.WriteVerbose("[SessionManagerAuthenticationAttribute] No session manager trusted issuers were found in session manager config.");
                return;
            }

            // Exceptions that were already handled, and requests that succeeded, are left alone.
            if (filterContext.ExceptionHandled || filterContext.Exception == null)
            {
                return;
            }

            var e = filterContext.Exception;

            // These credential and token failures are turned into 403 responses instead of errors.
            // Marking the exception as handled stops it from propagating further.
            if ((e is PasswordClaimInvalidException) ||
                (e is PasswordNotFoundException) ||
                (e is BadAccountException) ||
                (e is BadPasswordException) ||
                (e is InvalidTokenException))
            {
                Tracer.WriteError("Authentication failure for unauthenticated store, expect this to be due to a Delivery Controller that does not support anonymous access. Reject request with forbidden response: {0}", e);
                ResourcesLogger.LogUnauthenticatedStoreConfiguredWithNonSupportingDeliveryController(StoreName);
                filterContext.Result = new HttpStatusCodeResult(HttpStatusCode.Forbidden);
                filterContext.ExceptionHandled = true;
            }
            else if (e is GatewayClaimsInconsistentException)
            {
                Tracer.WriteError("Gateway inconsistent found for unauthenticated store, reject request with forbidden response: {0}", e);
                filterContext.Result = new HttpStatusCodeResult(HttpStatusCode.Forbidden);
                filterContext.ExceptionHandled = true;
            }
        }
    }
}
