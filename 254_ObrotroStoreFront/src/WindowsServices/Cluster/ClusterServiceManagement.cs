/*
 * Controls the local cluster join Windows service and holds a named-pipe client to it.
 * Construction requires the host to be a domain member and then builds the client. Passcode, join
 * start and join status calls go straight through that client. StartClusterJoinService sets the
 * service to manual start, starts it and probes the endpoint, replacing the client after every
 * probe. StopClusterJoinService stops the service and disables it. The service name here matches
 * the ServiceName used by ClusterInstaller.
 */
using System;
using System.Diagnostics;
using System.ServiceProcess;
using System.Threading;
using Obrotro.DeliveryServices.ClusterService.ClientProxy;
using Obrotro.DeliveryServices.ClusterService.Contract;
using Obrotro.DeliveryServices.Framework.Utilities;
using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;
using Obrotro.StoreFront.Properties;
using Obrotro.StoreFrontConfiguration;

namespace Obrotro.StoreFront.WindowsServices.Cluster
{
    public class ClusterServiceManagement
    {
        /// <summary>
        /// Holds no format placeholders and is passed straight to the Uri constructor.
        /// </summary>
        public const string LocalServiceUriFormat = "net.pipe://localhost/Obrotro/ClusterService";
        public static readonly TimeSpan OpenTimeout = TimeSpan.FromMinutes(2);
        public static readonly TimeSpan CloseTimeout = TimeSpan.FromMinutes(2);
        /// <summary>
        /// Calls may run for up to ten minutes, while opening and closing the channel are each
        /// limited to two.
        /// </summary>
        public static readonly TimeSpan SendTimeout = TimeSpan.FromMinutes(10);
        private const string serviceName = "ObrotroClusterService";

        /// <summary>
        /// Returns false when the service is not installed, so GetService is never asked for a
        /// missing service. Otherwise only the Running state counts, so a pending start or a paused
        /// service reads as not running.
        /// </summary>
        public bool ServiceRunning
        {
            get
            {
                if (!ServiceUtilities.IsServiceInstalled(serviceName))
                {
                    return false;
                }

                var service = ServiceUtilities.GetService(serviceName);
                return (service.Status == ServiceControllerStatus.Running);
            }
        }

        /// <summary>
        /// Replaced as a whole by each CreateClient call; methods always use whatever instance is
        /// current.
        /// </summary>
        private ClusterJoinLocalClientProxyWrapper LocalClient { get; set; }


        /// <summary>
        /// Throws before any client is built when the host is not in a domain, so no instance
        /// exists on a non-domain host.
        /// </summary>
        public ClusterServiceManagement()
        {
            if (!HostUtilities.IsDomainMember())
            {
                throw new Exception(Resources.ServerNotPartOfADomain);
            }

            CreateClient();
        }

        /// <summary>
        /// Builds a Windows-authenticated, WS-Security-enabled endpoint on the local pipe, using
        /// the class timeouts, and wraps it in a new proxy wrapper.
        /// </summary>
        private void CreateClient()
        {
            var localEndPoint = new ClientEndpointBase()
            {
                AuthenticationMode = AuthenticationMode.windows,
                WsSecurityEnabled = true,
                OpenTimeout = OpenTimeout,
                CloseTimeout = CloseTimeout,
                SendTimeout = SendTimeout,
                Uri = new Uri(LocalServiceUriFormat)
            };

            LocalClient = new ClusterJoinLocalClientProxyWrapper(localEndPoint);
        }

        public ClusterPasscodeResponse GetClusterPasscode()
        {
            return LocalClient.GetPasscode();
        }

        /// <summary>
        /// All three arguments must be non-null; an empty passcode is still forwarded. The request
        /// pairs the authorizing server with the joining server.
        /// </summary>
        public ClusterResponse StartClusterJoin(ServerInfo authServerInfo, ServerInfo joinServerInfo, string passcode)
        {
            if (authServerInfo == null)
            {
                throw new ArgumentNullException("authServerInfo");
            }

            if (joinServerInfo == null)
            {
                throw new ArgumentNullException("joinServerInfo");
            }

            if (passcode == null)
            {
                throw new ArgumentNullException("passcode");
            }

            var request = new ClusterJoinRequest()
            {
                Authorizer = authServerInfo,
                Joiner =  joinServerInfo,
                Passcode = passcode
            };

            return LocalClient.StartJoinCluster(request);
        }

        public ClusterJoinResponse GetClusterJoinStatus()
        {
            return LocalClient.GetJoinStatus();
        }

        /// <summary>
        /// Returns at once if the service is already running. Otherwise it probes with
        /// GetJoinStatus restartAttempts + 1 times, which is two with the value 1. The loop has no
        /// early exit, so both probes run even when the first one succeeds.
        /// EndpointNotFoundException is rethrown only on the last attempt; any other exception
        /// propagates straight away.
        /// </summary>
        public void StartClusterJoinService()
        {
            if (ServiceRunning)
            {
                return;
            }

            Trace.WriteLine("ClusterServiceManagement::StartClusterJoinService: Start Cluster Join service.");

            int restartAttempts = 1;

            // The start mode must be reset first, because StopClusterJoinService leaves the
            // service Disabled and Windows will not start a disabled service.
            ServiceUtilities.SetServiceStartMode(serviceName, "Manual");
            ServiceUtilities.StartService(serviceName, false);

            // Gives the service five seconds before the first probe of its pipe.
            Thread.Sleep(TimeSpan.FromSeconds(5d));

            for (int attempt = 0; attempt <= restartAttempts; attempt++)
            {
                try
                {
                    LocalClient.GetJoinStatus();
                }
                catch (System.ServiceModel.EndpointNotFoundException)
                {
                    if (attempt == restartAttempts)
                    {
                        throw;
                    }

                    Trace.WriteLine("ClusterServiceManagement::StartClusterJoinService: Endpoint not found retrying.");
                }
                finally
                {
                    // Runs after every probe, including one that throws: it waits 5 milliseconds
                    // and replaces LocalClient. The client left behind when the method ends is
                    // therefore always a fresh one.
                    Thread.Sleep(5);
                    CreateClient();
                }
            }
        }

        /// <summary>
        /// Does nothing if the service is not installed. Otherwise it stops the service and sets it
        /// to Disabled, so the service stays down until StartClusterJoinService resets it to
        /// Manual.
        /// </summary>
        public void StopClusterJoinService()
        {
            if (ServiceUtilities.IsServiceInstalled(serviceName))
            {
                Trace.WriteLine("ClusterServiceManagement::StopClusterJoinService: Stop Cluster Join service.");

                ServiceUtilities.StopService(serviceName, false);
                ServiceUtilities.SetServiceStartMode(serviceName, "Disabled");
            }
        }
    }
}
