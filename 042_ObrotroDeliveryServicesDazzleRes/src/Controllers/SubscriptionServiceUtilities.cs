using System.Collections.Generic;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;

namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers
{
  /// <summary>
  /// Container for defining attributes of a service representing an internal resource subscription
  /// </summary>
  public static class SubscriptionServiceUtilities
  {
    private const string PostVerb = "POST";

    /// <summary>
    /// Identifies the internal subscription service; it only accepts POST.
    /// </summary>
    public static readonly string SubscriptionServiceId = "subscription";

    /// <summary>
    /// One shared instance; its HttpMethods list is mutable, so changes would affect every user.
    /// </summary>
    public static readonly ServiceDto SubscriptionService = new ServiceDto
    {
      Id = SubscriptionServiceId,
      HttpMethods = new List<string>
      {
        PostVerb
      }
    };
  }
}
