/*
 * Admits a request to an MVC action only when IIS has already authenticated it as a Windows user,
 * then hands that user to the controller. The checks run in a fixed order. The first one that
 * fails logs through the tracer and sets filterContext.Result, which stops the action: 500 for a
 * malformed context, 403 for every identity problem. On success the filter writes UserCredential
 * and then RequestUserIdentity into the controller through IHttpBasicAuthenticationConsumer, and
 * the action later reads both. Credential is an immutable pair holding the logon name and password
 * taken from server variables.
 */
using System;
using System.Net;
using System.Security.Principal;
using System.Web.Mvc;

using Obrotro.DeliveryServices.Authentication.HttpBasic.Controllers;
using Obrotro.DeliveryServices.Authentication.HttpBasic.Diagnostics;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;

namespace Obrotro.DeliveryServices.Authentication.HttpBasic.Attributes
{
    /// <summary>
    /// Allowed once per method and not inherited by overrides, so each action must carry its own
    /// instance.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    public class HttpBasicAuthRequiredAttribute : ActionFilterAttribute
    {
        /// <summary>
        /// IIS server variable names that hold the password and logon name of the authenticated
        /// request.
        /// </summary>
        private const string AuthPasswordKey = "AUTH_PASSWORD";
        private const string LogonUserKey = "LOGON_USER";

        private readonly Tracer tracer;

        /// <summary>
        /// The parameterless form, used when the attribute is applied without arguments, logs to
        /// the module's shared tracer.
        /// </summary>
        public HttpBasicAuthRequiredAttribute()
            : this(TraceHelper.Tracer)
        {
        }

        public HttpBasicAuthRequiredAttribute(Tracer tracer)
        {
            this.tracer = tracer;
        }

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            if (filterContext == null)
            {
                throw new ArgumentNullException("filterContext");
            }

            // The controller must implement the consumer interface because the filter writes its
            // results into it. A mismatch is a setup error rather than a client error, so it
            // returns 500 instead of 403.
            if ((filterContext.HttpContext == null) || (filterContext.HttpContext.Request == null)
                || (filterContext.Controller == null) || !(filterContext.Controller is IHttpBasicAuthenticationConsumer))
            {
                tracer.WriteError("Invalid filter context");
                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.InternalServerError);
                return;
            }

            if (filterContext.HttpContext.User == null)
            {
                tracer.WriteError("Not an authenticated request");
                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.Forbidden);
                return;
            }


            // The "as" cast yields null for any identity that is not a WindowsIdentity, and such
            // requests are rejected just below.
            var httpUser = filterContext.HttpContext.User.Identity as WindowsIdentity;
            if (httpUser == null)
            {
                tracer.WriteError("Request not authenticated with a WindowsIdentity");
                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.Forbidden);
                return;
            }

            if (!httpUser.IsAuthenticated || httpUser.IsGuest)
            {
                tracer.WriteError("Request was not authenticated, or was the Guest user");
                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.Forbidden);
                return;
            }


            // User is the security identifier. The controller later reads User.Value, so a null
            // here would fail there.
            if (httpUser.User == null)
            {
                tracer.WriteError("Request was authenticated, but did not result in a valid security identifier");
                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.Forbidden);
                return;
            }

            var controller = filterContext.Controller as IHttpBasicAuthenticationConsumer;

            // Only the username is validated below, so the password may be null or empty.
            var password = filterContext.HttpContext.Request.ServerVariables[AuthPasswordKey];
            var username = filterContext.HttpContext.Request.ServerVariables[LogonUserKey];

            if (!String.IsNullOrEmpty(username))
            {
                var userCredential = new Credential(username, password);
                controller.UserCredential = userCredential;
            }
            else
            {
                tracer.WriteError("Request was authenticated by IIS, but no username was found");
                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.Forbidden);
                return;
            }
            // Runs only on the success path, so a controller that sees RequestUserIdentity set
            // also has UserCredential set.
            controller.RequestUserIdentity = httpUser;
        }
    }

    /// <summary>
    /// Both fields are assigned once in the constructor without validation, so either may be null.
    /// </summary>
    public class Credential
    {
        public readonly string Username;
        public readonly string Password;

        public Credential(string username, string password)
        {
            Username = username;
            Password = password;
        }
    }

}
