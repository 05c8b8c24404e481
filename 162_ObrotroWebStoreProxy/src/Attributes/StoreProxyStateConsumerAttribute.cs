/*
 * Runs as an authorization filter before the action. It fetches the per-session StoreProxyState
 * and hands it to the controller through IStoreProxyStateConsumer, so actions find the state
 * already set.
 */
using System;
using System.Web.Mvc;

namespace Obrotro.Web.StoreProxy.Attributes
{
    using Obrotro.Web.StoreProxy.Models;

    /// <summary>
    /// Populates the StoreProxyState instance into controllers implementing IStoreProxyStateConsumer.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class StoreProxyStateConsumerAttribute : FilterAttribute, IAuthorizationFilter
    {
        public virtual void OnAuthorization(AuthorizationContext filterContext)
        {
            var controller = filterContext.Controller as IStoreProxyStateConsumer;
            // Applying the attribute to a controller that lacks the interface fails the request
            // here rather than quietly skipping the state.
            if (controller == null)
            {
                throw new ArgumentOutOfRangeException("filterContext", "Trying to set StoreProxyState in incorrectly interfaced controller");
            }

            StoreProxyState storeProxyState = StoreProxyState.GetResourcesProxyState(filterContext.HttpContext);

            controller.StoreProxyState = storeProxyState;
        }
    }
}
