/*
 * Adapts the remote subscriptions store service to the local subscriptions manager interface over
 * WCF. Each public operation passes a lambda to PerformOperation. PerformOperation fetches a proxy
 * for the configured endpoint, runs the call, closes the proxy on success and aborts it otherwise.
 * Any failure, including a failed Close, reaches callers as
 * SubscriptionsDataSourceUnavailableException, which carries the operation name and wraps the
 * original exception.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

using Obrotro.DeliveryServices.SubscriptionsStore.Client.Configuration.Data;
using Obrotro.DeliveryServices.SubscriptionsStore.Client.Helpers;
using Obrotro.DeliveryServices.SubscriptionsStore.Contract;
using Obrotro.DeliveryServices.Wcf.Service.Abstractions;
using Interfaces = Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces.Exceptions;

namespace Obrotro.DeliveryServices.SubscriptionsStore.Client
{
  /// <summary>
  /// WCF client proxy wrapper for remote subscription manager
  /// </summary>
  public class SubscriptionsStoreClient : ClientProxyBase<ISubscriptionsStoreClientSettings, IRemoteSubscriptionsManager>, Interfaces.ISubscriptionsManager, IDisposable
  {
    /// <summary>
    /// Setting for caching Subscription Sore Service calls on client.
    /// WCF bank is responsible for caching and refreshing of Subscription channel and all related resources.
    /// </summary>
    private const CacheSetting SubscriptionStoreWcfCacheSetting = CacheSetting.AlwaysOn;

    #region // Constructor

    /// <summary>
    /// Instantiates a Subscriptions Store WCF client proxy
    /// </summary>
    /// <param name="clientSettings">Subscriptions Store Client settings</param>
    public SubscriptionsStoreClient(ISubscriptionsStoreClientSettings clientSettings)
      : base(clientSettings, SubscriptionStoreWcfCacheSetting)
    {
      // A missing settings object is rejected with ArgumentNullException, since Enabled and
      // PerformOperation both read ClientSettings later.
      if (clientSettings == null) throw new ArgumentNullException("clientSettings");
    }

    #endregion // Constructor

    /// <summary>
    /// Creates the wrapped client object
    /// </summary>
    protected override ClientBase<IRemoteSubscriptionsManager> CreateClient(Wcf.Configuration.Interfaces.IClientEndpoint endpoint)
    {
      // Builds the proxy from the endpoint's binding and URI. PerformOperation casts to this
      // concrete type, so returning any other ClientBase subclass would fail there and be wrapped
      // like any other error.
      return new SubscriptionsStoreClientProxy(endpoint.GetBinding(), new EndpointAddress(endpoint.Uri));
    }

    public void Dispose()
    {
    }

    #region ISubscriptionsManager Members

    public bool Enabled
    {
      // The value comes straight from the settings, so answering it makes no remote call.
      get { return ClientSettings.Enabled; }
    }

    public bool IsReadOnly
    {
      get { return false; }
    }

    public bool SupportsBulkFetch { get { return true; } }

    #endregion

    #region proxy method implementations which use PerformOperation

    public void SaveChanges()
    {
      PerformOperation("SaveChanges", p => p.SaveChanges());
    }

    public List<Interfaces.SubscriptionInfo> GetSubscriptions(Interfaces.UserData userData)
    {
      // The service returns an IList, which is copied into a new List to match the interface's
      // return type.
      return PerformOperation("GetSubscriptions", p => new List<Interfaces.SubscriptionInfo>(p.GetSubscriptions(userData)));
    }

    public List<Interfaces.SubscriptionInfo> GetSubscriptions(IEnumerable<string> subscriptionIds)
    {
      // This operation name, not the method name, is what appears in the trace and in the
      // exception message on failure.
      return PerformOperation("GetSubscriptionsById", p => new List<Interfaces.SubscriptionInfo>(p.GetSubscriptionsById(subscriptionIds)));
    }

    public Interfaces.SubscriptionInfo GetSubscription(Interfaces.UserData userData, string resourceId)
    {
      return PerformOperation("GetSubscription", p => p.GetSubscription(userData, resourceId));
    }

    public Interfaces.SubscriptionInfo AddSubscription(Interfaces.UserData userData, string resourceId, string status, Interfaces.SubscriptionProperties properties)
    {
      return PerformOperation("AddSubscription", p => p.AddSubscription(userData, resourceId, status, properties));
    }

    public Interfaces.OperationResult RemoveSubscription(Interfaces.UserData userData, string resourceId)
    {
      return PerformOperation("RemoveSubscription", p => p.RemoveSubscription(userData, resourceId));
    }

    public Interfaces.OperationResult UpdateSubscription(Interfaces.UserData userData, string resourceId, Interfaces.SubscriptionUpdateData updateData)
    {
      return PerformOperation("UpdateSubscription", p => p.UpdateSubscription(userData, resourceId, updateData));
    }

    public Interfaces.OperationResult UpdateSubscription(string subscriptionId, Interfaces.SubscriptionUpdateData updateData)
    {
      return PerformOperation("UpdateSubscriptionById", p => p.UpdateSubscriptionById(subscriptionId, updateData));
    }

    #endregion // proxy method implementations which use PerformOperation


    #region Helper methods

    private void PerformOperation(string operationName, PerformOperationNoResultDelegate op)
    {
      // Adapts a void call to the generic overload by returning a dummy 0 that is discarded, so
      // both paths share one error and cleanup routine.
      PerformOperation<int>(operationName, p => { op(p); return 0; });
    }

    private T PerformOperation<T>(string operationName, PerformOperationDelegate<T> op)
    {
      // Declared outside the try so the finally block can see it. It stays null if GetClientProxy
      // throws, and then nothing is aborted.
      SubscriptionsStoreClientProxy channel = null;
      try
      {
        channel = (SubscriptionsStoreClientProxy)GetClientProxy(ClientSettings.Endpoint);
        T result = op(channel);
        // The result is returned only after the channel closes cleanly. If Close throws, the
        // result is lost and the call fails.
        channel.Close();
        return result;
      }
      catch (Exception e)
      {
        SubscriptionsStoreClientTracer.Tracer.WriteError("SubscriptionsStore Client: The following WCF fault occurred during '{0}' operation: {1}", operationName, e);
        // Every exception type is rewrapped. For example, a timeout in AddSubscription becomes an
        // exception whose message names 'AddSubscription' and whose inner exception is the
        // timeout.
        throw new SubscriptionsDataSourceUnavailableException(string.Format("Subscriptions Store Client: '{0}' operation error", operationName), e);
      }
      finally
      {
        // After a successful Close the state is Closed and this is skipped. If op or Close threw,
        // Abort tears the channel down without a graceful close.
        if (channel != null && channel.State != CommunicationState.Closed)
          channel.Abort();
      }
    }

    private delegate T PerformOperationDelegate<out T>(SubscriptionsStoreClientProxy proxy);

    private delegate void PerformOperationNoResultDelegate(SubscriptionsStoreClientProxy proxy);

    #endregion // Helper methods
  }
}
