namespace Obrotro.DeliveryServices.DazzleResources.Web.SubscriptionOrdering
{
    using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
    using Obrotro.DeliveryServices.ResourcesCommon.Models;

    /// <summary>
    /// Decorates an item that can be repositioned in a sorted list
    /// </summary>
    public interface IPositionableResource
    {
        /// <summary>
        /// Gets the application name
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the desktop host name
        /// </summary>
        string DesktopHostName { get; }

        /// <summary>
        /// Gets or sets the position marker that might be used to lookup the
        /// resource position in the cache
        /// </summary>
        OrderMarker Position { get; set; }
    }
}
