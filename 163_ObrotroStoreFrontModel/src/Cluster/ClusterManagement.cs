/*
 * Holds a tenant's list of cluster members and moves it to and from a configuration object. The
 * static constructor builds one shared map that ties the "clusterInformation" entry to the
 * ClusterMembers property, and every ConfigObjectManager here uses that map. Reading runs through
 * the constructor (when populate is true) and GetConfiguration, both of which start from an empty
 * list. Writing runs through SetConfiguration. Clone takes the base copy and gives it a separate
 * member list.
 */
using System;
using System.Configuration;
using System.Linq.Expressions;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.StoreFrontConfiguration.Manager;
using Obrotro.StoreFrontConfiguration.Model;

namespace Obrotro.StoreFront.Model.Cluster
{
    public class ClusterManagement : ConfigBasedFeature
    {
        /// <summary>
        /// Assigned once in the static constructor. The language runs that before any instance
        /// constructor, so the map is ready when the constructor reads it.
        /// </summary>
        private static readonly ConfigObjectManagerMap ManagerMap;

        public ClusterMembers ClusterMembers { get; set; }

        public Uri[] HostBaseUrl { get; private set; }

        /// <summary>
        /// HostBaseUrl is set before anything else. When populate is false, the list stays empty
        /// and the configuration is not read.
        /// </summary>
        public ClusterManagement(Configuration configuration, Guid tenantId, Guid featureInstanceId, Uri[] hostbaseUrl = null, bool populate = true)
            : base(configuration, tenantId, featureInstanceId, true)
        {
            HostBaseUrl = hostbaseUrl;
            Initialize();
            if (populate)
            {
                ConfigObjectManager configManager = new ConfigObjectManager(ManagerMap);
                configManager.PopulateObjects(configuration, this);
            }
        }

        protected void Initialize()
        {
            ClusterMembers = new ClusterMembers();
        }

        public override void Reload()
        {
            Initialize();
            base.Reload();
        }

        public override IConfigBasedFeature Clone()
        {
            // If the base result is not a ClusterManagement, this throws instead of returning a
            // partial copy.
            var clone = base.Clone() as ClusterManagement;
            if (clone == null)
            {
                throw new NullReferenceException("ClusterManagement");
            }

            // A deep copy, so editing the clone's members leaves this instance's list unchanged.
            clone.ClusterMembers = ClusterMembers.Clone();
            return clone;
        }

        protected override ConfigBasedFeature GetCloneableModel()
        {
            // populate is false here, so building the copy does not read the configuration again.
            return new ClusterManagement(Configuration, TenantId, FeatureInstanceId, HostBaseUrl, false);
        }

        protected override void GetConfiguration()
        {
            // Swaps in a new empty list before populating, so this read starts from empty.
            Initialize();
            ConfigObjectManager configManager = new ConfigObjectManager(ManagerMap);
            configManager.PopulateObjects(Configuration, this);
            base.GetConfiguration();
        }

        protected override void SetConfiguration()
        {
            ConfigObjectManager configManager = new ConfigObjectManager(ManagerMap);
            configManager.SaveObjects(Configuration, this);
            base.SetConfiguration();
        }

        static ClusterManagement()
        {
            var map = new ConfigObjectManagerMap(null, null, null);
            map.Add("clusterInformation", new PropertyConfigObjectManagerMapItem<ClusterManagement, ClusterMembers>(x => x.ClusterMembers));
            ManagerMap = map;
        }
    }
}
