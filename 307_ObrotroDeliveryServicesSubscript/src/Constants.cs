namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.FeatureInstance
{
    using System;

    /// <summary>
    /// Holds the names, identifiers, data keys and timeouts shared by the deployer and the feature
    /// instance. The service name here also forms the NT SERVICE account, and the store feature id
    /// is parsed as a Guid when the deployer locates the store instance, so it must stay a valid
    /// Guid string.
    /// </summary>
    public class Constants
    {
        /// <summary>
        /// Gets the user group that the store is members of
        /// </summary>
        public const string GroupName = "ObrotroSubscriptionsSyncUsers";

        /// <summary>
        /// Gets the Firewall rule name.
        /// </summary>
        public const string FirewallRuleName = "Obrotro SubscriptionsStore Synchronisation";

        /// <summary>
        /// Executable file name for the service host.
        /// </summary>
        public const string ServiceExe = @"Obrotro.DeliveryServices.SubscriptionsStore.ServiceHost.exe";

        /// <summary>
        /// Configuration file name for the service host.
        /// </summary>
        public const string ConfigurationFile = @"Obrotro.DeliveryServices.SubscriptionsStore.ServiceHost.exe.config";

        /// <summary>
        /// The configuration merge file used in deployment.
        /// </summary>
        public const string ConfigurationMergeFile = @"admin\ServiceHosting.WindowsServiceHost.exe.merge.config";

        /// <summary>
        /// The configuration unmerge file used in retract.
        /// </summary>
        public const string ConfigurationUnMergeFile = @"admin\ServiceHosting.WindowsServiceHost.exe.unmerge.config";

        /// <summary>
        /// The subscriptions store windows service name.
        /// </summary>
        public const string SubscriptionStoreWindowsServiceName = @"ObrotroSubscriptionsStore";

        /// <summary>
        /// The subscriptions store Feature instance Id.
        /// </summary>
        public const string SubscriptionsStoreServiceFeatureId = "43102B74-C9D6-428C-AF31-9A0AF4C14073";

        /// <summary>
        /// The subscriptions synchronization Feature instance Id.
        /// </summary>
        public const string SubscriptionsSynchronisationFeatureId = "216AEC1F-1E06-4A20-96CF-B16BAD5F6A1D";

        /// <summary>
        /// The DeployFolder key in instance data
        /// </summary>
        public const string DeployFolderKey = "DeployFolder";

        /// <summary>
        /// The EventSource key in the instance data
        /// </summary>
        public const string EventSourceKey = "EventSource";

        /// <summary>
        /// The Start Service key in the instance data
        /// </summary>
        public const string StartServiceKey = "StartService";

        /// <summary>
        /// The default value for the amount of time to wait for a service to start
        /// </summary>
        public static readonly TimeSpan StartTimeoutPeriod = TimeSpan.FromSeconds(300);

        /// <summary>
        /// The default value for the amount of time to wait for a service to stop
        /// </summary>
        public static readonly TimeSpan ShutdownTimeoutPeriod = TimeSpan.FromSeconds(30);

    }
}
