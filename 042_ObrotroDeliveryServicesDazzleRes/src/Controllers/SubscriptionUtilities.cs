/*
 * Decides whether a subscription can be launched, which holds only when its status is Subscribed.
 * Model objects carry the status as a string, which is converted through
 * SubscriptionDataUtilities, while DTOs carry the enum directly.
 */
using Obrotro.DeliveryServices.DazzleResources.Contract;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;

namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers
{
  /// <summary>
  /// Utilities for working with subscription objects.
  /// </summary>
  public static class SubscriptionUtilities
  {
    public static bool IsLaunchable(SubscriptionInfo subscription)
    {
      return subscription != null && IsLaunchable(subscription.Status);
    }

    private static bool IsLaunchable(string status)
    {
      // An empty or unknown status string converts to Pending and is therefore never launchable.
      return IsLaunchable(SubscriptionDataUtilities.ConvertStatusStringToDto(status));
    }

    public static bool IsLaunchable(SubscriptionDto subscription)
    {
      return subscription != null && IsLaunchable(subscription.Status);
    }

    public static bool IsLaunchable(SubscriptionStatusDto status)
    {
      return SubscriptionStatusDto.Subscribed == status;
    }
  }
}
