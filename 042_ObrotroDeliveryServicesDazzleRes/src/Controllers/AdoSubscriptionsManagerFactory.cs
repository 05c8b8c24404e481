/*
 * Builds the subscriptions manager the web layer works with, and each call to Create has one of
 * three outcomes. A factory constructed as disabled always hands back a shared manager built from
 * DisabledSubscriptionsManager. An enabled factory builds a new ADO-backed manager from the
 * configured connection string and provider. If building that manager reports the data source
 * unavailable, the factory falls back to a shared manager built from
 * UnavailableSubscriptionsManager. Configuration is read once, in the constructor, so a missing
 * connection string entry fails when the factory is built rather than on each call.
 */
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces.Exceptions;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Models.Data;
using Obrotro.DeliveryServices.DazzleResources.Subscription.PerformanceCounters;
using Obrotro.DeliveryServices.DazzleResources.SubscriptionAdo.Models.Data;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using System;
using System.Configuration;
using Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers;

namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers
{

  public class AdoSubscriptionsManagerFactory : ISubscriptionsManagerFactory
  {
    private static readonly Tracer Tracer = TraceHelper.Tracer;

    /// <summary>
    /// Static, so it is created once and returned as-is from every factory instance; the same holds
    /// for the unavailable manager below.
    /// </summary>
    private static readonly ISubscriptionsManager DisabledSubscriptionsManager = new MonitoringSubscriptionManager(new DisabledSubscriptionsManager());

    private static readonly ISubscriptionsManager UnavailableSubscriptionsManager = new MonitoringSubscriptionManager(new UnavailableSubscriptionsManager());

    private bool Enabled { get; set; }

    private string ConnectionString { get; set; }

    private string ProviderName { get; set; }

    private IIdGenerator IdGenerator { get; set; }

    /// <summary>
    /// The key, section and id generator are checked even when disabled, but the key is only looked
    /// up when enabled. An empty key also throws ArgumentNullException, and an enabled factory
    /// whose key has no entry throws ArgumentOutOfRangeException.
    /// </summary>
    public AdoSubscriptionsManagerFactory(bool enabled, string connectionStringKey, ConnectionStringsSection connectionStrings, IIdGenerator idGenerator)
    {
      if (string.IsNullOrEmpty(connectionStringKey))
      {
        throw new ArgumentNullException("connectionStringKey");
      }
      if (connectionStrings == null)
      {
        throw new ArgumentNullException("connectionStrings");
      }
      if (idGenerator == null)
      {
        throw new ArgumentNullException("idGenerator");
      }
      Enabled = enabled;
      if (Enabled)
      {
        ConnectionStringSettings connectionStringSettings = GetConnectionStringSettings(connectionStrings, connectionStringKey);

        if (connectionStringSettings == null)
        {
          throw new ArgumentOutOfRangeException("connectionStringKey");
        }
        // When disabled these three stay null, which is harmless because Create returns before
        // GetAdoSubscriptionManager reads them.
        ConnectionString = connectionStringSettings.ConnectionString;
        ProviderName = connectionStringSettings.ProviderName;
        IdGenerator = idGenerator;
      }
    }

    public ISubscriptionsManager Create()
    {
      if (!Enabled)
      {
        return DisabledSubscriptionsManager;
      }

      // A new ADO manager is built on every enabled call rather than cached.
      return GetAdoSubscriptionManager();
    }

    private ISubscriptionsManager GetAdoSubscriptionManager()
    {
      try
      {
        return new MonitoringSubscriptionManager(new AdoSubscriptionsManager(IdGenerator, ConnectionString, ProviderName));
      }
      catch (SubscriptionsDataSourceUnavailableException ex)
      {
        // An unavailable data source is traced and logged, then answered with the shared
        // unavailable manager, so callers see its exception when they use it rather than getting
        // null here.
        Tracer.WriteWarning("Data source unavailable using connection string '{0}' and provider '{1}': {2}", ConnectionString, ProviderName, ex);
        ResourcesLogger.LogProblemAccessingDataSourceWarning(ProviderName, ConnectionString, ex);
        return UnavailableSubscriptionsManager;
      }
      catch (SubscriptionsManagerException ex)
      {
        // Any other SubscriptionsManagerException is traced and logged the same way, but execution
        // then falls through to return null, so Create yields null in that case.
        Tracer.WriteWarning("Problem accessing data source using connection string '{0}' and provider '{1}': {2}", ConnectionString, ProviderName, ex);
        ResourcesLogger.LogProblemAccessingDataSourceWarning(ProviderName, ConnectionString, ex);
      }
      return null;
    }

    private static ConnectionStringSettings GetConnectionStringSettings(ConnectionStringsSection section, string name)
    {
      // The collection's string indexer gives null for an unknown name; that null is traced here
      // and turned into the constructor's ArgumentOutOfRangeException.
      ConnectionStringSettings entry = section.ConnectionStrings[name];
      if (entry == null)
      {
        Tracer.WriteInformation("No entry in ConnectionStrings with name: {0}", name);
        return null;
      }

      return entry;
    }
  }
}
