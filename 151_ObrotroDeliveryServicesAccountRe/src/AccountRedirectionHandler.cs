/*
 * Turns a request into a permanent-redirect result, or null when no redirect applies. It resolves
 * AccountRedirectionBL from the service locator, asks it for a URL, and wraps any non-empty URL in
 * a moved-permanently response.
 */
using System;
using System.Web;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.AccountRedirection
{
    public class AccountRedirectionHandler : IAccountRedirectionHandler
    {
        public System.Web.Mvc.ActionResult ProcessRequest(HttpContextBase httpContext)
        {
            if ((httpContext == null) || (httpContext.Request == null))
            {
                return null;
            }

            // This gives null when no instance can be resolved, and the method then returns no
            // result.
            var accountRedirectionBL = ServiceLocation.GetInstanceOrDefault<AccountRedirectionBL>();
            
            if (accountRedirectionBL != null)
            {
                return GetRedirectionResult(accountRedirectionBL.GetRedirectionUrl(httpContext));
            }

            return null;
        }

        static System.Web.Mvc.ActionResult GetRedirectionResult(string url)
        {
            // An empty URL means no rule matched and no default URL was set.
            if (String.IsNullOrEmpty(url))
            {
                return null;
            }

            return HttpStatusActionResult.CreateMovedPermanentlyResponse(url);
        }
    }
}
