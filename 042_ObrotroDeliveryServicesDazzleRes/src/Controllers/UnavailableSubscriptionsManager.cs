/*
 * Stands in for the subscription store when AdoSubscriptionsManagerFactory could not reach its
 * data source. It reports itself enabled, writable and capable of bulk fetch, so callers follow
 * their normal paths. Every data call then throws SubscriptionsDataSourceUnavailableException, so
 * the outage appears at the point of use. The factory keeps one shared instance, which works
 * because this class holds no state.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces.Exceptions;

namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers
{
  /// <summary>
  /// Implementation of ISubscriptionsManager for the case when a subscriptions data source is locally unavailable. All data methods throw SubscriptionsDataSourceUnavailableException.
  /// </summary>
  public class UnavailableSubscriptionsManager : ISubscriptionsManager
  {
    /// <summary>
    /// There is nothing to release, so the shared instance can be disposed any number of times
    /// without effect.
    /// </summary>
    public void Dispose()
    {
    }

    public bool Enabled
    {
      get { return true; }
    }

    public bool IsReadOnly
    {
      get { return false; }
    }

    public bool SupportsBulkFetch
    {
      get { return true; }
    }

    /// <summary>
    /// SaveChanges throws as well, so even a caller that makes no reads fails when it commits.
    /// </summary>
    public void SaveChanges()
    {
      throw new SubscriptionsDataSourceUnavailableException();
    }

    public List<SubscriptionInfo> GetSubscriptions(UserData userData)
    {
      throw new SubscriptionsDataSourceUnavailableException();
    }

    public List<SubscriptionInfo> GetSubscriptions(IEnumerable<string> subscriptionIds)
    {
      throw new SubscriptionsDataSourceUnavailableException();
    }

    public SubscriptionInfo GetSubscription(UserData userData, string resourceId)
    {
      throw new SubscriptionsDataSourceUnavailableException();
    }

    public SubscriptionInfo AddSubscription(UserData userData, string resourceId, string status, SubscriptionProperties properties)
    {
      throw new SubscriptionsDataSourceUnavailableException();
    }

    public OperationResult RemoveSubscription(UserData userData, string resourceId)
    {
      throw new SubscriptionsDataSourceUnavailableException();
    }

    public OperationResult UpdateSubscription(UserData userData, string resourceId, SubscriptionUpdateData updateData)
    {
      throw new SubscriptionsDataSourceUnavailableException();
    }

    public OperationResult UpdateSubscription(string subscriptionId, SubscriptionUpdateData updateData)
    {
      throw new SubscriptionsDataSourceUnavailableException();
    }
  }
}
