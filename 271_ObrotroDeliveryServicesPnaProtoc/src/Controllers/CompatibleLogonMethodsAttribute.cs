namespace Obrotro.DeliveryServices.PnaProtocol.Resources.Controllers
{
    using System.Collections.Generic;
    using System.Net;
    using System.Web.Mvc;

    using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
    using Obrotro.DeliveryServices.PnaProtocol.Resources.Configuration;
    using Obrotro.DeliveryServices.ServiceLocator;

    /// <summary>
    /// Attribute to block method call if incompatible logon method configured
    /// </summary>
    public class CompatibleLogonMethodsAttribute : ActionFilterAttribute
    {
        private readonly HashSet<LogonMethodValue> logonMethods;

        /// <summary>
        /// Initializes a new instance of the <see cref="CompatibleLogonMethodsAttribute"/> class.
        /// </summary>
        /// <param name="values">the compatible logon methods</param>
        public CompatibleLogonMethodsAttribute(params LogonMethodValue[] values)
        {
            // Duplicates collapse. With no values given, every call to the action is blocked.
            this.logonMethods = new HashSet<LogonMethodValue>(values);
        }

        /// <summary>
        /// Check the method is not called if incompatible logon method was configured
        /// </summary>
        /// <param name="filterContext">the filter context</param>
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var logonMethod = GetLogonMethod();
            // A missing section or an unset logon method counts as incompatible.
            var isLogonMethodCompatible = logonMethod != null && this.logonMethods.Contains(logonMethod.Value);
            if (!isLogonMethodCompatible)
            {
                TraceHelper.Tracer.WriteError(
                    "Configuration logon method '{0}' incompatible with action",
                    logonMethod);
                // 404 makes the action appear absent under this configuration. Setting Result
                // stops the action from running.
                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.NotFound);
            }
        }

        private static LogonMethodValue? GetLogonMethod()
        {
            // Read on each request. The section may be absent, and in that case null flows
            // through.
            var resourcesSection = ServiceLocation.GetInstanceOrDefault<PnaResourcesSection>();
            return resourcesSection?.LogonMethod;
        }
    }
}
