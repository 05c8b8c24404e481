using System.Collections.Generic;
using System.Web.Routing;

namespace Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers
{
    /// <summary>
    /// This class provides utility methods to help generating route value dictionaries for actions.
    /// </summary>
    public static class RouteValueUtilities
    {
        /// <summary>
        /// Key name used for controllers in action routing.
        /// </summary>
        public static readonly string ControllerKey = "controller";

        /// <summary>
        /// Key name used for actions in action routing.
        /// </summary>
        public static readonly string ActionKey = "action";

        /// <summary>
        /// Creates a <see cref="RouteValueDictionary"/> based on a dictionary of the specified controller and action for a `Routes.mapRoute` call of MVC action routing.
        /// </summary>
        /// <param name="values">Contains key-value pairs that specifies information used for MVC action routing, for example, <see cref="RouteValueUtilities.ControllerKey"/> and <see cref="RouteValueUtilities.ActionKey"/> for controller and action information.</param>
        /// <returns>A route value dictionary containing the provided controller and action.</returns>
        public static RouteValueDictionary CreateActionRouteValues(IDictionary<string, object> values)
        {
            // The dictionary is copied as given. Controller and action must be supplied under
            // ControllerKey and ActionKey for routing to use them.
            return new RouteValueDictionary(values);
        }

        /// <summary>
        /// This method generates a <see cref="RouteValueDictionary"/> containing the specified controller and action info.
        /// </summary>
        /// <param name="controller">Controller name to generate a corresponding URL for</param>
        /// <param name="action">Action name to generate a corresponding URL for</param>
        /// <returns>A route value dictionary that contains the info specified in the parameters.</returns>
        public static RouteValueDictionary CreateActionRouteValues(string controller, string action)
        {
            // A null controller or action is stored as a null value rather than rejected.
            return new RouteValueDictionary {{ControllerKey, controller}, {ActionKey, action}};
        }
    }
}
