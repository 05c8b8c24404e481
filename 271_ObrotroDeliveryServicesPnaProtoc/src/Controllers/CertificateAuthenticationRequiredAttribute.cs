using System;
using System.Net;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Authentication.Kerberos;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources.Controllers
{
    /// <summary>
    /// An MVC action filter attribute used by the <see cref="PnaResourcesCertificateController"/> to
    /// establish certificate authentication.
    /// </summary>
    /// <remarks>
    /// When authentication succeeds the <see cref="ICertificateAuthenticationConsumer.UserInfo"/> property
    /// of the controller will be set to the <see cref="UserInfo"/> obtained via certificate authentication.
    /// </remarks>
    [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    public class CertificateAuthenticationRequiredAttribute : ActionFilterAttribute
    {
        readonly Tracer tracer;

        /// <summary>
        /// Initializes a new instance of the <see cref="CertificateAuthenticationRequiredAttribute"/> class.
        /// </summary>
        public CertificateAuthenticationRequiredAttribute()
            : this(TraceHelper.Tracer)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CertificateAuthenticationRequiredAttribute"/> class.
        /// </summary>
        /// <param name="tracer">The tracer to use.</param>
        protected CertificateAuthenticationRequiredAttribute(Tracer tracer)
        {
            // Derived attributes can supply their own tracer through this constructor.
            this.tracer = tracer;
        }

        /// <summary>
        /// Authenticates the request's client certificate before the action executes.
        /// </summary>
        /// <param name="filterContext">A filter context that encapsulates information for using the filter attribute.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="filterContext"/> is <see langword="null"/>.</exception>
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            if (filterContext == null)
                throw new ArgumentNullException("filterContext");

            // Resolved by registration name on every request, before the context checks below.
            var authenticator = ServiceLocation.GetInstance<IKerberosAuthenticator>("delegatedKerberosAuthenticator");

            // The controller must implement ICertificateAuthenticationConsumer, since the user is
            // handed over through it on success. A wrong setup is a server error, so this returns
            // 500 rather than 403.
            if (filterContext.HttpContext == null || filterContext.HttpContext.Request == null || filterContext.Controller == null || !(filterContext.Controller is ICertificateAuthenticationConsumer))
            {
                this.tracer.WriteError("Invalid filter context");
                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.InternalServerError);
                return;
            }

            // A missing certificate is refused before the authenticator is called.
            if (filterContext.HttpContext.Request.ClientCertificate == null || !filterContext.HttpContext.Request.ClientCertificate.IsPresent)
            {
                this.tracer.WriteError("Request not authenticated by a client certificate");
                // Setting Result stops MVC from running the action.
                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.Forbidden);
                return;
            }

            // Only the certificate is passed. On success the controller's UserInfo is set, and
            // GetLogic reads it to build the access token.
            var authResult = authenticator.Authenticate(filterContext.HttpContext.Request.ClientCertificate, null, null);
            if (!authResult.IsSuccess())
            {
                // Traced at information level, unlike the failures above.
                this.tracer.WriteInformation("Certificate failed authentication");
                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.Forbidden);
                return;
            }

            ((ICertificateAuthenticationConsumer)filterContext.Controller).UserInfo = authResult.UserInfo;
        }
    }
}
