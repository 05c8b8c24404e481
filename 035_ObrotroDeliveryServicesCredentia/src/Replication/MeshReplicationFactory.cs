/*
 * Builds WCF peer-to-peer duplex channels that wallet replication nodes use to join a mesh, driven
 * entirely by the wallet settings held at construction. Create refuses when replication is
 * disabled, then reuses the channel factory cached on the node or builds one through
 * CreateChannelFactory and caches it there. It wires the node's online, offline and fault handlers
 * before opening the channel. Apart from a null node, every failure is logged and reported as a
 * null result rather than an exception, so callers must check for null. CreateChannelFactory binds
 * callbacks to the node and picks the peer resolver and authentication from the settings.
 */
using System;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Obrotro.DeliveryServices.CredentialWallet.InMemory.Configuration;
using Obrotro.DeliveryServices.CredentialWallet.InMemory.Contract;
using Obrotro.DeliveryServices.CredentialWallet.InMemory.Diagnostics;
using Obrotro.DeliveryServices.Wcf.Configuration;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.CredentialWallet.InMemory.Replication
{
    /// <summary>
    /// An implementation of <see cref="IReplicationChannelFactory"/> that creates Peer-To-Peer mesh network channels by nodes.
    /// </summary>
    public class MeshReplicationFactory : IReplicationChannelFactory
    {
        /// <summary>
        /// Read on every call rather than copied, so Create checks Replicate and
        /// CreateChannelFactory reads endpoint and resolver values each time they run.
        /// </summary>
        private readonly InMemoryCredentialWalletSettings Settings;

        /// <summary>
        /// Initializes a new instance of the <see cref="MeshReplicationFactory" /> class.
        /// </summary>
        /// <param name="walletSettings">The wallet settings.</param>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="walletSettings"/> is <see langword="null"/>
        /// </exception>
        /// <requirements>
        /// <req id="TC113" />
        /// <req id="TC116" />
        /// </requirements>
        public MeshReplicationFactory(InMemoryCredentialWalletSettings walletSettings)
        {
            if (walletSettings == null)
            {
                throw new ArgumentNullException("walletSettings");
            }

            Settings = walletSettings;
        }

        /// <summary>
        /// Creates a replication channel listening on the given <see cref="IReplicationNode"/> on a mesh network.
        /// </summary>
        /// <param name="replicationNode">The replication node.</param>
        /// <returns>
        /// A new replication channel (<see cref="IReplicationChannel" />) or <see langword="null" /> if
        /// ReplicationEnabled is <see langword="false" />
        /// </returns>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="replicationNode"/> is <see langword="null"/>
        /// </exception>
        /// <requirements>
        /// <req id="TC114" />
        /// <req id="TC117" />
        /// </requirements>
        public IReplicationChannel Create(IReplicationNode replicationNode)
        {
            if (replicationNode == null)
            {
                throw new ArgumentNullException("replicationNode");
            }

            if (!Settings.Replicate)
            {
                TraceHelper.Tracer.WriteError("[MeshReplicationFactory] Not possible to create a channel when replication has been disabled by configuration.");
                return null;
            }

            DuplexChannelFactory<IReplicationChannel> channelFactory = null;
            if (replicationNode.ChannelFactory != null)
            {
                // A factory cached on the node by an earlier call is reused; the cast throws
                // InvalidCastException if the node holds a factory of any other type.
                channelFactory = (DuplexChannelFactory<IReplicationChannel>)replicationNode.ChannelFactory;
            }
            else
            {
                // Caching on the node makes later Create calls for the same node share one factory
                // and one InstanceContext instead of building new ones.
                replicationNode.ChannelFactory = channelFactory = CreateChannelFactory(replicationNode);
            }

            if (channelFactory == null)
            {
                return null;
            }

            IReplicationChannel channel;
            try
            {
                // A failure here is logged and turned into a null result, not rethrown.
                channel = channelFactory.CreateChannel();
            }
            catch (Exception ex)
            {
                InMemoryWalletLogger.FailedToCreateReplicationChannel(ex);
                return null;
            }

            // Handlers are attached before Open so that online and offline transitions raised
            // while the channel opens still reach the node.
            var onlineStatus = channel.GetProperty<IOnlineStatus>();
            if (onlineStatus != null)
            {
                onlineStatus.Online += replicationNode.OnOnline;

                onlineStatus.Offline += replicationNode.OnOffline;
            }
            else
            {
                TraceHelper.Tracer.WriteError("[MeshReplicationFactory] Not possible to determine the replication online status");
            }

            // The fault handler is also attached before Open, so a fault during opening is
            // reported to the node.
            channel.Faulted += replicationNode.OnFaulted;

            try
            {
                channel.Open();
                InMemoryWalletLogger.ReplicationOpened(channel.LocalAddress.Uri);

                // Online status is read again after opening; being offline is only logged, and the
                // channel is still returned to the caller.
                onlineStatus = channel.GetProperty<IOnlineStatus>();
                if (onlineStatus == null || !onlineStatus.IsOnline)
                {
                    InMemoryWalletLogger.ReplicationOffline();
                }

                return channel;
            }
            catch (Exception ex)
            {
                // Open failures are logged and reported as null, just like channel creation
                // failures.
                InMemoryWalletLogger.FailedOpenReplicationChannel(ex);
                return null;
            }
        }

        /// <summary>
        /// Creates the channel factory.
        /// </summary>
        /// <param name="replicationNode">The replication node.</param>
        /// <returns>The channel factory for the replication mesh.</returns>
        private DuplexChannelFactory<IReplicationChannel> CreateChannelFactory(IReplicationNode replicationNode)
        {
            // Wrapping the node in an InstanceContext routes incoming duplex callback messages to
            // the node; the context is stored on the node as well as handed to the factory.
            replicationNode.InstanceContext = new InstanceContext(replicationNode);

            // The cast assumes the configured endpoint uses NetPeerTcpBinding; any other binding
            // type throws InvalidCastException here.
            var binding = (NetPeerTcpBinding)Settings.Endpoint.GetBinding();

            var resolverSettings = Settings.ResolverSettings;
            // A Custom resolver is reached through the configured client endpoint, with an
            // identity built from the local host's DNS name; every other mode falls back to PNRP.
            if (resolverSettings.Mode == System.ServiceModel.PeerResolvers.PeerResolverMode.Custom)
            {
                TraceHelper.Tracer.WriteVerbose("[MeshReplicationFactory.CreateChannelFactory] Custom Peer Resolver end-point: {0}",
                    resolverSettings.ClientEndpoint.Uri);

                binding.Resolver.Mode = System.ServiceModel.PeerResolvers.PeerResolverMode.Custom;
                binding.Resolver.Custom.Address = new EndpointAddress(resolverSettings.ClientEndpoint.Uri,
                    EndpointIdentity.CreateDnsIdentity(Dns.GetHostName()));
                binding.Resolver.Custom.Binding = resolverSettings.ClientEndpoint.GetBinding();
            }
            else
            {
                TraceHelper.Tracer.WriteVerbose("[MeshReplicationFactory.CreateChannelFactory] PNRP Peer Resolver");
                binding.Resolver.Mode = System.ServiceModel.PeerResolvers.PeerResolverMode.Pnrp;
            }

            TraceHelper.Tracer.WriteVerbose("[MeshReplicationFactory.CreateChannelFactory] Replication end-point: {0}",
                Settings.Endpoint.Uri);

            var channelFactory = new DuplexChannelFactory<IReplicationChannel>(replicationNode.InstanceContext, binding,
                new EndpointAddress(Settings.Endpoint.Uri));

            if (Settings.Endpoint.AuthenticationSettings.Mode != AuthenticationMode.none)
            {
                // Client credentials are allowed only when the binding's security mode carries
                // message-level credentials, that is Message or TransportWithMessageCredential.
                bool allowCredential = (binding.Security.Mode == SecurityMode.Message ||
                                        binding.Security.Mode == SecurityMode.TransportWithMessageCredential);
                // Runs only when authentication is not none; with none, the factory is returned
                // with no authentication configured.
                Util.ConfigurePeerFactory(channelFactory, Settings.Endpoint, allowCredential);
            }

            return channelFactory;
        }
    }
}
