/*
 * Builds a remote synchroniser client for one configured cluster. It joins a net.tcp base address
 * built from the cluster address with a fixed service path, then copies the cluster's
 * authentication mode and timeouts into the client endpoint.
 */
namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser
{
    using System;
    using System.ServiceModel;
    using Configuration.Model;
    using Contract;
    using Wcf.Configuration.Abstractions;
    using Client;
    using Client.Configuration.Data;

    /// <summary>
    /// Creates subscriptions synchroniser clients based on remote services.
    /// </summary>
    [System.ComponentModel.Localizable(false)]
    public class SubscriptionsSynchroniserClientFactory : ISubscriptionsSynchroniserClientFactory
    {
        private const string SyncServiceLocation = "Obrotro/Subscriptions/SubscriptionsSynchroniser";

        /// <summary>
        /// Gets the subscriptions synchroniser client for the specified cluster.
        /// </summary>
        /// <param name="cluster">The cluster.</param>
        /// <returns>ISubscriptionsSynchronise object.</returns>
        public ISubscriptionsSynchronise GetSubscriptionsSynchroniserClient(Cluster cluster)
        {
            var synchUri = new Uri(new Uri(string.Format("net.tcp://{0}", cluster.ClusterAddress)), SyncServiceLocation);

            // Transfer mode is set to Streamed, and the client is always enabled whatever the
            // cluster's own setting is.
            var serviceClient = new SubscriptionsSynchroniserClient(new SubscriptionsSynchroniserClientSettingsBase
            {
                Enabled = true,
                Endpoint = new ClientEndpointBase()
                {
                    Uri = synchUri,
                    AuthenticationMode = cluster.AuthenticationMode,
                    CloseTimeout = cluster.CloseTimeout,
                    SendTimeout = cluster.SendTimeout,
                    OpenTimeout = cluster.OpenTimeout,
                    TransferMode = TransferMode.Streamed
                }
            });

            // A new client is created on each call, and nothing is cached here.
            return serviceClient;
        }
    }
}
