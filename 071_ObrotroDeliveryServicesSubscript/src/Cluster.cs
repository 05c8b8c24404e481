using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Configuration.Model
{
    /// <summary>
    /// A remote cluster that subscriptions are pulled from, and the stores taken from it.
    /// </summary>
    public class Cluster
    {
        public string Name { get; set; }
        public string ClusterAddress { get; set; }
        public bool Enabled { get; set; }
        public AuthenticationMode AuthenticationMode { get; set; }
        public TimeSpan OpenTimeout { get; set; }
        public TimeSpan CloseTimeout { get; set; }
        public TimeSpan SendTimeout { get; set; }
        public List<Store> Stores { get; set; }

        public Cluster(RemoteClusterElement clusterElement)
        {
            this.Name = clusterElement.Name;
            this.ClusterAddress = clusterElement.Address;
            this.Enabled = clusterElement.Enabled;
            this.AuthenticationMode = clusterElement.AuthenticationMode;
            this.OpenTimeout = clusterElement.OpenTimeout;
            this.CloseTimeout = clusterElement.CloseTimeout;
            this.SendTimeout = clusterElement.SendTimeout;
            this.Stores = clusterElement.Stores.Entries().Select(storeElement => new Store(storeElement)).ToList();
        }

        /// <summary>
        /// The enabled store of that name, or null when the cluster does not serve it.
        /// </summary>
        public Store GetStore(string storeName)
        {
            return this.Stores.FirstOrDefault(store => store.Enabled && store.Name == storeName);
        }
    }
}
