/*
 * A thin WCF proxy that forwards every call unchanged to the service Channel, with no tracing or
 * error handling of its own. SubscriptionsStoreClient creates it through the binding-and-address
 * constructor and wraps any failure these calls raise. Its members also cover bulk migration
 * operations, which SubscriptionsStoreClient does not call.
 */
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Channels;

using Obrotro.DeliveryServices.SubscriptionsStore.Contract;
using Interfaces = Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;

namespace Obrotro.DeliveryServices.SubscriptionsStore.Client
{
  /// <summary>
  /// WCF proxy for the remote subscriptions manager
  /// </summary>
  public class SubscriptionsStoreClientProxy : ClientBase<IRemoteSubscriptionsManager>, IRemoteSubscriptionsManager
  {
    /// <summary>
    /// With no arguments, ClientBase takes its endpoint from the application configuration file.
    /// </summary>
    public SubscriptionsStoreClientProxy()
    {
    }

    /// <summary>
    /// SubscriptionsStoreClient.CreateClient uses this constructor, passing a binding and address
    /// taken from the configured endpoint.
    /// </summary>
    public SubscriptionsStoreClientProxy(Binding binding, EndpointAddress endpointAddress)
      : base(binding, endpointAddress)
    {
    }

    #region IRemoteSubscriptionsManager Members

    public void SaveChanges()
    {
      Channel.SaveChanges();
    }

    public IList<Interfaces.SubscriptionInfo> GetSubscriptions(Interfaces.UserData userData)
    {
      return Channel.GetSubscriptions(userData);
    }

    public IList<Interfaces.SubscriptionInfo> GetSubscriptionsById(IEnumerable<string> subscriptionIds)
    {
      return Channel.GetSubscriptionsById(subscriptionIds);
    }

    public Interfaces.SubscriptionInfo GetSubscription(Interfaces.UserData userData, string resourceId)
    {
      return Channel.GetSubscription(userData, resourceId);
    }

    public Interfaces.OperationResult RemoveSubscription(Interfaces.UserData userData, string resourceId)
    {
      return Channel.RemoveSubscription(userData, resourceId);
    }

    /// <summary>
    /// The contract names this UpdateSubscriptionById, while SubscriptionsStoreClient exposes it as
    /// an UpdateSubscription overload that takes only an id.
    /// </summary>
    public Interfaces.OperationResult UpdateSubscriptionById(string subscriptionId, Interfaces.SubscriptionUpdateData updateData)
    {
      return Channel.UpdateSubscriptionById(subscriptionId, updateData);
    }

    public Interfaces.OperationResult UpdateSubscription(Interfaces.UserData userData, string resourceId, Interfaces.SubscriptionUpdateData updateData)
    {
      return Channel.UpdateSubscription(userData, resourceId, updateData);
    }

    public Interfaces.SubscriptionInfo AddSubscription(Interfaces.UserData userData, string resourceId, string status, Interfaces.SubscriptionProperties properties)
    {
      return Channel.AddSubscription(userData, resourceId, status, properties);
    }

    #endregion

    #region ISubscriptionsBulkMigratorService Members

    public void AddOrUpdateSubscriptions(IList<Interfaces.SubscriptionInfoWithUserName> subscriptions)
    {
      Channel.AddOrUpdateSubscriptions(subscriptions);
    }

    public void MarkSubscriptionsDeleted()
    {
      Channel.MarkSubscriptionsDeleted();
    }

    public int GetSubscriptionsCount()
    {
      return Channel.GetSubscriptionsCount();
    }

    /// <summary>
    /// The stream is passed back as the channel returns it. Nothing here reads or disposes it, so
    /// that is left to the caller.
    /// </summary>
    public Stream GetAllSubscriptionsKeysUpdatedSince(System.DateTime lastUpdated)
    {
      return Channel.GetAllSubscriptionsKeysUpdatedSince(lastUpdated);
    }

    public Stream GetAllSubscriptionsKeys()
    {
      return Channel.GetAllSubscriptionsKeys();
    }

    /// <summary>
    /// Returns SubscriptionInfoWithUserName records, the same type that AddOrUpdateSubscriptions
    /// accepts.
    /// </summary>
    public IList<Interfaces.SubscriptionInfoWithUserName> GetSubscriptionsByKeys(IList<string> subscriptionKeys)
    {
      return Channel.GetSubscriptionsByKeys(subscriptionKeys);
    }
    #endregion
  }
}
