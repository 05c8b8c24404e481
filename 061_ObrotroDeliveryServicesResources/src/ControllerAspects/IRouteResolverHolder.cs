using Obrotro.DeliveryServices.Mvc.Route;

namespace Obrotro.DeliveryServices.ResourcesCommon.Web.ControllerAspects
{
    /// <summary>
    /// Allows typed assignment for classes instances having RouteResolver.
    /// </summary>
    public interface IRouteResolverHolder
    {
        /// <summary>
        /// Lets a route resolver be assigned to a controller through this interface.
        /// </summary>
        IRouteResolver RouteResolver { get; set; }
    }
}
