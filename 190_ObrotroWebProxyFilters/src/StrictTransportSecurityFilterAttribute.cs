using System;
using System.ComponentModel;
using System.Web.Mvc;
using Obrotro.Web.DeliveryServicesProxy.ConfigLoader;
using Obrotro.Web.Proxy.Utilities;

namespace Obrotro.Web.Proxy.Filters
{
    /// <summary>
    /// An ActionFilter that sets the STrict-Transport-Secuirty HTTP Header
    /// </summary>
    /// https://en.wikipedia.org/wiki/Strict_Transport_Security
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    [Localizable(false)]
    public class StrictTransportSecurityFilterAttribute : ActionFilterAttribute
    {
        private const string HEADER_NAME = "Strict-Transport-Security";
        private const string HEADER_VALUE = @"max-age={0}";

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var config = Configuration.GetServerSettings();
            if (!config.StrictTransportSecurity.Enabled)
                return;

            var request = filterContext.HttpContext.Request;

            // Add if recieved over HTTPS
            // Per MS 3.1 Spec, use header sent by load balancers
            // Otherwise, use request.IsSecureConnection 
            bool requestSentOverHttps = request.IsSecureConnection || ((request.Headers["X-Obrotro-IsUsingHTTPS"]) != "No");                                  
            
            if (requestSentOverHttps)
            {
                var strictTransportSecurity = Configuration.GetServerSettings().StrictTransportSecurity;
                var maxAge = (int)strictTransportSecurity.PolicyDuration.TotalSeconds;
                //If more headers are added, then change it back to String constant only.
                var headerValue = String.Format(HEADER_VALUE, maxAge);
                filterContext.HttpContext.Response.AddHeader(HEADER_NAME, headerValue);
            }
        }
    }
}
