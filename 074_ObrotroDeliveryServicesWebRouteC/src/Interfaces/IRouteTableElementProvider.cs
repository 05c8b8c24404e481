/*
 * Supplies a single RouteTableElement through a read-only property.
 */
namespace Obrotro.DeliveryServices.Web.Route.Configuration.Interfaces
{
    public interface IRouteTableElementProvider
    {
        RouteTableElement RouteTable { get; }
    }
}
