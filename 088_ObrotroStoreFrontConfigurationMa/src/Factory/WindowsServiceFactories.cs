namespace Obrotro.StoreFront.ConfigurationManager.Factory
{
    using System;
    using System.Configuration;

    using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.StoreFront.Model;
    using Obrotro.StoreFront.Model.Cluster;
    using Obrotro.StoreFront.Model.WindowsServices.Cluster;
    using Obrotro.StoreFront.Model.WindowsServices.ConfigurationReplication;
    using Obrotro.StoreFront.Model.WindowsServices.CredentialWallet;
    using Obrotro.StoreFront.Model.WindowsServices.Domain;
    using Obrotro.StoreFront.Model.WindowsServices.Pnrs;
    using Obrotro.StoreFront.Model.WindowsServices.ProtocolTransition;
    using Obrotro.StoreFront.Model.WindowsServices.ServiceMonitor;
    using Obrotro.StoreFront.Model.WindowsServices.SubscriptionStore;
    using Obrotro.StoreFrontConfiguration.Interfaces;
    using Obrotro.StoreFrontConfiguration.Model;

    /// <summary>
    /// Reads the configuration of a feature installed once on the server (a Windows service or the
    /// server group's management feature).
    /// </summary>
    public abstract class ServerFeatureFactoryBase : IConfigBasedFeatureFactory
    {
        private readonly Func<Configuration, IFeatureInstance, ConfigBasedFeature> create;

        protected ServerFeatureFactoryBase(Guid featureType, Func<Configuration, IFeatureInstance, ConfigBasedFeature> create)
        {
            this.FeatureType = featureType;
            this.create = create;
        }

        public Guid FeatureType { get; private set; }

        public virtual bool ShouldProcess(IFeatureInstance featureInstance)
        {
            return true;
        }

        public ConfigBasedFeature Get(IFeatureInstance featureInstance, Configuration configuration)
        {
            return this.create(configuration, featureInstance);
        }
    }

    public class ClusterManagementFactory : ServerFeatureFactoryBase
    {
        public ClusterManagementFactory(Uri[] hostbaseUrls = null)
            : base(FeatureConstants.ClusterManagementFeatureType, (c, fi) => new ClusterManagement(c, fi.TenantId, fi.Id, hostbaseUrls)) { }
    }

    public class ClusterServiceFactory : ServerFeatureFactoryBase
    {
        public ClusterServiceFactory() : base(FeatureConstants.ClusterServiceFeatureType, (c, fi) => new ClusterService(c, fi.TenantId, fi.Id)) { }
    }

    public class ConfigurationReplicationServiceFactory : ServerFeatureFactoryBase
    {
        public ConfigurationReplicationServiceFactory() : base(FeatureConstants.ConfigurationReplicationType, (c, fi) => new ConfigurationReplicationService(c, fi.TenantId, fi.Id)) { }
    }

    public class CredentialWalletServiceFactory : ServerFeatureFactoryBase
    {
        public CredentialWalletServiceFactory() : base(FeatureConstants.CredentialWalletFeatureType, (c, fi) => new CredentialWalletService(c, fi.TenantId, fi.Id)) { }
    }

    public class MonitorServiceFactory : ServerFeatureFactoryBase
    {
        public MonitorServiceFactory() : base(FeatureConstants.ServiceMonitorFeatureType, (c, fi) => new MonitorService(c, fi.TenantId, fi.Id)) { }
    }

    public class PeerResolutionServiceFactory : ServerFeatureFactoryBase
    {
        public PeerResolutionServiceFactory() : base(FeatureConstants.PeerNameResoultionFeatureType, (c, fi) => new PeerResolutionService(c, fi.TenantId, fi.Id)) { }
    }

    public class ProtocolTransitionServiceFactory : ServerFeatureFactoryBase
    {
        public ProtocolTransitionServiceFactory() : base(FeatureConstants.ProtocolTransitionFeatureType, (c, fi) => new ProtocolTransitionService(c, fi.TenantId, fi.Id)) { }
    }

    public class SubscriptionStoreServiceFactory : ServerFeatureFactoryBase
    {
        public SubscriptionStoreServiceFactory() : base(FeatureConstants.SubscriptionStoreFeatureType, (c, fi) => new SubscriptionStoreService(c, fi.TenantId, fi.Id)) { }
    }

    /// <summary>
    /// Reads a domain services host; with a DomainServiceName, only the host of that name (its
    /// instance's "Name" property).
    /// </summary>
    public class DomainServicesServiceFactory : ServerFeatureFactoryBase
    {
        public DomainServicesServiceFactory()
            : base(FeatureConstants.DomainServicesFeatureType, (c, fi) => new DomainService(c, fi.TenantId, fi.Id, fi.Data.GetOrDefault("Name"))) { }

        public string DomainServiceName { get; set; }

        public override bool ShouldProcess(IFeatureInstance featureInstance)
        {
            return string.IsNullOrEmpty(this.DomainServiceName)
                || string.Equals(featureInstance.Data.GetOrDefault("Name"), this.DomainServiceName, StringComparison.OrdinalIgnoreCase);
        }
    }
}
