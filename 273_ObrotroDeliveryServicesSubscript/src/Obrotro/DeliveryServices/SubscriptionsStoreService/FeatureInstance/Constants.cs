/*
 * Holds the fixed values used to install and run the subscriptions store Windows service. These
 * are a feature id, keys for deployment settings, the service executable and its configuration
 * file name, the start and shutdown timeouts, the access group name, the Windows service names and
 * the replication firewall rule name.
 */
using System;

namespace Obrotro.DeliveryServices.SubscriptionsStoreService.FeatureInstance
{
    public class Constants
    {
        public const string SubscriptionsStoreServiceFeatureId = "43102B74-C9D6-428C-AF31-9A0AF4C14073";
        public const string DeployFolderKey = "DeployFolder";
        public const string EventSourceKey = "EventSource";

        public const string StartServiceKey = "StartService";

        public const string ServiceExe = "Obrotro.DeliveryServices.SubscriptionsStore.ServiceHost.exe";
        /// <summary>
        /// Matches the executable name plus ".config", so a rename of the executable needs the same
        /// rename here.
        /// </summary>
        public const string ConfigurationFile = "Obrotro.DeliveryServices.SubscriptionsStore.ServiceHost.exe.config";
        /// <summary>
        /// The start timeout is 300 seconds, ten times the 30-second shutdown timeout below.
        /// </summary>
        public static readonly TimeSpan StartTimeoutPeriod = TimeSpan.FromSeconds(300);
        public static readonly TimeSpan ShutdownTimeoutPeriod = TimeSpan.FromSeconds(30);

        public const string AccessGroupName = "ObrotroSubscriptionsStoreServiceUsers";

        /// <summary>
        /// This also forms the virtual account NT SERVICE\ObrotroSubscriptionsStore, which owns
        /// the database folder. Renaming the service changes that account.
        /// </summary>
        public const string SubscriptionStoreWindowsServiceName = "ObrotroSubscriptionsStore";
        public const string PNRSWindowsServiceName = "Obrotro Peer Resolution Service";

        public const string FirewallRuleName = "Obrotro SubscriptionsStore Replication";
    }
}
