namespace Obrotro.DeliveryServices.DazzleResources.Web.SubscriptionOrdering
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Places resources that have no position after the highest placed one, in the order given.
    /// </summary>
    public static class SubscriptionOrderingUtilities
    {
        public static void InitSubscriptionPosition(IList<IPositionableResource> resources)
        {
            var last = resources.Select(r => r.Position).Where(IsPlaced).OrderBy(p => p).LastOrDefault() ?? OrderMarker.Zero;
            foreach (var resource in resources.Where(r => !IsPlaced(r.Position)))
            {
                last = last.Next;
                resource.Position = last;
            }
        }

        private static bool IsPlaced(OrderMarker position) => position != null && position.CompareTo(OrderMarker.Zero) > 0;
    }
}
