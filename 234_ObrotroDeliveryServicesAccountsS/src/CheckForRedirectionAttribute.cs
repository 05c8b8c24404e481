namespace Obrotro.DeliveryServices.AccountsService
{
    using System;
    using System.Web.Mvc;

    using Obrotro.DeliveryServices.AccountRedirection;
    using Obrotro.DeliveryServices.ServiceLocator;

    /// <summary>
    /// Action Filter Attribute that checks for account redirection.
    /// If an account has been redirected to another location this filter will return a redirect instead of proceed to the action
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    public class CheckForRedirectionAttribute : ActionFilterAttribute
    {
        /// <summary>
        /// Actions the executing override
        /// </summary>
        /// <remarks>
        /// We are checking for redirection here instead of in Authentication because the TokenService
        /// could be addressed by clients and the first connection would fail since TokenService can't
        /// authenticate the client without first knowing what account first. Checking for Redirection here
        /// stops the authentication from occurring.
        /// </remarks>
        /// <param name="filterContext">The Action executing context</param>
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            // When no redirection handler is registered, the request proceeds unchanged.
            var redirectionHandler = ServiceLocation.GetInstanceOrDefault<IAccountRedirectionHandler>();
            if (redirectionHandler == null)
            {
                return;
            }

            // A null result means the account has not moved, so the action runs normally.
            var actionResult = redirectionHandler.ProcessRequest(filterContext.HttpContext);
            if (actionResult == null)
            {
                return;
            }

            // Setting a result short-circuits the later filters and the action, so no
            // authentication happens for a redirected account.
            filterContext.Result = actionResult;
        }
    }
}
