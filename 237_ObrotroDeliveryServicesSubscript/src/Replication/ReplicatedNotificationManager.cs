namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Replication
{
    using System;
    using System.Net;
    using System.ServiceModel;
    using System.ServiceModel.PeerResolvers;
    using System.ServiceModel.Security;
    using Contract;
    using Framework.Utilities;
    using Helpers;
    using ReplicatedPersistentDictionary.Configuration;
    using Security.Certificates.Authentication;
    using Service;
    using Wcf.Configuration;
    using Wcf.Configuration.Interfaces;

    /// <summary>
    /// Sends the synchroniser's notifications to the other members of its server group over the local cluster's peer
    /// mesh, and hands on those that the others send. With replication off the server is alone and nothing is sent.
    /// </summary>
    public class ReplicatedNotificationManager : ISyncNotifyReplicationService
    {
        private readonly ReplicationSettings settings;
        private readonly Authorizer replicationRole;
        private DuplexChannelFactory<ISyncNotifyReplicationChannel> channelFactory;
        private ISyncNotifyReplicationChannel meshNode;

        public event NotificationEventHandler NotificationReceived;

        public ReplicatedNotificationManager(ReplicationSettings replicationSettings)
        {
            settings = replicationSettings;
            if (settings == null || !settings.Replicate)
            {
                return;
            }

            if (settings.Endpoint.AuthenticationSettings.Mode == AuthenticationMode.none)
            {
                SubscriptionsSynchroniserLogger.ReplicationSecurityDisabled();
            }
            else
            {
                replicationRole = new Authorizer(settings.Endpoint);
            }

            OpenMesh();
        }

        public void RaiseNotification(SynchronisationNotificationEventArgs notification)
        {
            if (meshNode != null && meshNode.State == CommunicationState.Opened)
            {
                meshNode.NotifySynchronisationStateChange(notification);
            }
        }

        /// <summary>
        /// The mesh also hands a member its own notifications: only the other members' are passed on.
        /// </summary>
        public void NotifySynchronisationStateChange(SynchronisationNotificationEventArgs notification)
        {
            if (replicationRole != null)
            {
                replicationRole.Demand();
            }

            var handler = NotificationReceived;
            if (handler != null && !string.Equals(notification.Hostname, ServerInfo.LocalServer.Hostname, StringComparison.OrdinalIgnoreCase))
            {
                handler(this, notification);
            }
        }

        public void Stop()
        {
            if (meshNode != null)
            {
                meshNode.Abort();
                meshNode = null;
            }

            if (channelFactory != null)
            {
                channelFactory.Abort();
                channelFactory = null;
            }
        }

        private void OpenMesh()
        {
            try
            {
                var binding = (NetPeerTcpBinding)settings.Endpoint.GetBinding();
                if (settings.ResolverSettings != null && settings.ResolverSettings.Mode == PeerResolverMode.Custom)
                {
                    binding.Resolver.Mode = PeerResolverMode.Custom;
                    binding.Resolver.Custom.Address = new EndpointAddress(settings.ResolverSettings.ClientEndpoint.Uri, EndpointIdentity.CreateDnsIdentity(Dns.GetHostName()));
                    binding.Resolver.Custom.Binding = settings.ResolverSettings.ClientEndpoint.GetBinding();
                }
                else
                {
                    binding.Resolver.Mode = PeerResolverMode.Pnrp;
                }

                channelFactory = new DuplexChannelFactory<ISyncNotifyReplicationChannel>(new InstanceContext(this), binding, new EndpointAddress(settings.Endpoint.Uri));
                if (replicationRole != null)
                {
                    var peer = channelFactory.Credentials.Peer;
                    peer.Certificate = settings.Endpoint.AuthenticationSettings.ServerCertificate;
                    peer.PeerAuthentication.CertificateValidationMode = X509CertificateValidationMode.Custom;
                    peer.PeerAuthentication.CustomCertificateValidator = new ThumbprintValidator(settings.Endpoint.AuthenticationSettings.CertificateThumbprints);
                }

                meshNode = channelFactory.CreateChannel();
            }
            catch (Exception ex)
            {
                SubscriptionsSynchroniserLogger.FailedToCreateReplicationChannel(ex);
                return;
            }

            try
            {
                meshNode.Faulted += (sender, e) => SubscriptionsSynchroniserLogger.ReplicationFaulted();
                meshNode.Open();
                SubscriptionsSynchroniserLogger.ReplicationOpened(settings.Endpoint.Uri);
            }
            catch (CommunicationException ex)
            {
                SubscriptionsSynchroniserLogger.FailedToOpenMesh(ex);
            }
        }
    }
}
