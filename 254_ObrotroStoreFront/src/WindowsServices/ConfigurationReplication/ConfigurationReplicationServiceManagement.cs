/*
 * Wraps a configuration replication proxy bound to one host, and separately checks whether the
 * local Windows service of the same name is running. The constructor fills ServiceUriFormat with
 * the host name and puts the resulting URI and the three timeouts into certificate-authenticated
 * client settings. It then creates the proxy once and keeps it in Client. Each instance method
 * forwards exactly one call to that proxy, so all of them reach the host chosen at construction.
 * Close forwards to the proxy's Close, so it belongs after the other calls.
 */
namespace Obrotro.StoreFront.WindowsServices.ConfigurationReplication
{
    using System;
    using System.ServiceProcess;

    using Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy;
    using Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy.Configuration.Abstractions;
    using Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy.Configuration.Interfaces;
    using Obrotro.DeliveryServices.ConfigurationReplication.Contract;
    using Obrotro.DeliveryServices.Framework.Utilities;
    using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;
    using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

    using ServiceStatus = Obrotro.DeliveryServices.ConfigurationReplication.Contract.ServiceStatus;

    public class ConfigurationReplicationServiceManagement
    {
        /// <summary>
        /// Opening and closing the channel each get two minutes; the constructor copies all three
        /// timeouts into the client endpoint.
        /// </summary>
        public static readonly TimeSpan OpenTimeout = TimeSpan.FromMinutes(2);

        public static readonly TimeSpan CloseTimeout = TimeSpan.FromMinutes(2);

        /// <summary>
        /// Sends get ten minutes, five times the open and close limits.
        /// </summary>
        public static readonly TimeSpan SendTimeout = TimeSpan.FromMinutes(10);

        /// <summary>
        /// The constructor fills {0} with the host name, so the default argument gives a URI whose
        /// authority is localhost.
        /// </summary>
        public const string ServiceUriFormat = "net.tcp://{0}/Obrotro/ConfigurationReplication";

        /// <summary>
        /// Used both for the installed check and for fetching the service controller.
        /// </summary>
        public const string ServiceName = "ObrotroConfigurationReplication";

        /// <summary>
        /// Gets a value indicating whether local service running.
        /// </summary>
        public static bool LocalServiceRunning
        {
            get
            {
                // Checking installation first means GetService is only asked for a service that
                // exists; a missing service simply yields false.
                if (!ServiceUtilities.IsServiceInstalled(ServiceName))
                {
                    return false;
                }

                // The controller is disposed after Status is read. Any state other than Running,
                // such as StartPending or Paused, yields false.
                using (var service = ServiceUtilities.GetService(ServiceName))
                {
                    return service.Status == ServiceControllerStatus.Running;
                }
            }
        }

        /// <summary>
        /// Gets or sets the client.
        /// </summary>
        private ConfigurationReplicationProxyWrapper Client { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationReplicationServiceManagement" /> class.
        /// </summary>
        /// <param name="hostName">Name of the host.</param>
        public ConfigurationReplicationServiceManagement(string hostName = "localhost")
        {
            var uri = new Uri(string.Format(ServiceUriFormat, hostName));

            // Certificate authentication with WS-Security enabled; every timeout comes from the
            // static fields above.
            var clientConfig = new ConfigurationReplicationClientSettingsBase
                                   {
                                       Endpoint =
                                           new ClientEndpointBase
                                               {
                                                   AuthenticationMode = AuthenticationMode.certificate,
                                                   WsSecurityEnabled = true,
                                                   OpenTimeout = OpenTimeout,
                                                   CloseTimeout = CloseTimeout,
                                                   SendTimeout = SendTimeout,
                                                   Uri = uri
                                               }
                                   };

            // Create proxy
            Client = new ConfigurationReplicationProxyWrapper(clientConfig);
        }
        
        /// <summary>
        /// Updates the cluster.
        /// </summary>
        public void UpdateCluster()
        {
            // Only forwards StartUpdateAllServers. The synchronisation state can be read
            // afterwards through GetUpdateStatus.
            Client.StartUpdateAllServers();
        }

        /// <summary>
        /// Gets the status of the service.
        /// </summary>
        /// <returns>
        /// The service status.
        /// </returns>
        public ServiceStatus.SynchronisationState GetUpdateStatus()
        {
            return Client.GetServiceState();
        }

        /// <summary>
        /// Clears the cluster member details cache.
        /// </summary>
        public void ClearClusterMemberDetailsCache()
        {
            Client.ClearClusterMemberDetailsCache();
        }

        /// <summary>
        /// Closes the client.
        /// </summary>
        public void Close()
        {
            Client.Close();
        }

        /// <summary>
        /// Removes a cluster member.
        /// </summary>
        public void RemoveClusterMember()
        {
            // Forwards RemoveFromCluster through the proxy bound to the host given to the
            // constructor.
            Client.RemoveFromCluster();
        }
    }
}
