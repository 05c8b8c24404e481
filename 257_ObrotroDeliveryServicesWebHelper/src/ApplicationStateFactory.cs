/*
 * Resolves a configured object by reading the application-state entry named by the ObjectElement,
 * using the current or substituted HTTP context.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Web;
using Obrotro.DeliveryServices.Configuration;
using Obrotro.DeliveryServices.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.Web.Helpers
{
    public class ApplicationStateFactory : IConfiguredObjectFactory
    {
        public Object CreateObject(ConfigurationElement element)
        {
            ObjectElement element2 = element as ObjectElement;
            if (element2 != null)
            {
                // A set CachedContext takes precedence, so tests can supply application state
                // without a live request.
                HttpContextBase currentContext = HttpContextBaseUtilities.Current;
                if (currentContext != null)
                {
                    HttpApplicationStateBase state = currentContext.Application;
                    return state.Get(element2.Name);
                }
            }
            // Reached when the element is not an ObjectElement or there is no context.
            return null;
        }
    }
}
