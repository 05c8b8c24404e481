using System.Collections.Generic;
using Obrotro.DeliveryServices.DazzleResources.Contract;
using Obrotro.DeliveryServicesClients.Resources;

namespace Obrotro.DeliveryServices.Web.ResourceEnumeration
{
  /// <summary>
  /// Result of one enumeration: the subscription status and the converted resources, in reply
  /// order.
  /// </summary>
  public class ResourcesInfo
  {
    /// <summary>
    /// Gets whether the response had Full, Partial or Unsubscribe.
    /// </summary>
    public SubscriptionsStatusDto SubscriptionsStatus { get; internal set; }

    public IList<ResourceInfo> Resources { get; internal set; }
  }
}
