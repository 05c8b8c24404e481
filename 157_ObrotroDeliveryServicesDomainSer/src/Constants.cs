namespace Obrotro.DeliveryServices.DomainService.FeatureInstance
{
    using System;

    /// <summary>
    /// Contains constants for the Domain Service Feature
    /// </summary>
    public class Constants
    {
        #region Public fields

        /// <summary>
        /// Guid for the Domain Service feature
        /// </summary>
        public const string DomainServiceFeatureId = "88E61A71-F70A-47B7-85C5-F6CA6F108410";
        /// <summary>
        /// Keys into the instance data passed to Deploy; DeployFolder is required there, while
        /// EventSource and StartService are optional.
        /// </summary>
        public const string DeployFolderKey = "DeployFolder";
        public const string EventSourceKey = "EventSource";
        public const string StartServiceKey = "StartService";
        /// <summary>
        /// These two keys are not read by the shown deployment code, which reads the service name
        /// from the read-only entry "WindowsServiceName" and the display name from
        /// "ServiceDisplayName".
        /// </summary>
        public const string ServiceNameKey = "ServiceName";
        public const string ServiceDisplayNameKey = "ServiceDisplayName";
        
        /// <summary>
        /// Service Host executable name
        /// </summary>
        public const string ServiceExe = "Obrotro.DeliveryServices.DomainServices.ServiceHost.exe";

        /// <summary>
        /// Service Host configuration file
        /// </summary>
        public const string ConfigurationFile = ServiceExe + ".config";

        /// <summary>
        /// Authenticator Access Group Name
        /// </summary>
        public const string AuthenticatorAccessGroupName = "ObrotroDelegatedAuthenticatorUsers";

        /// <summary>
        /// Directory Claim Factory Group Name
        /// </summary>
        public const string DirectoryClaimFactoryAccessGroupName = "ObrotroDelegatedDirectoryClaimFactoryUsers";

        /// <summary>
        /// Name of Default Domain Service
        /// </summary>
        public const string DefaultDomainServiceName = "ObrotroDefaultDomainService";

        /// <summary>
        /// Timeout for starting the service
        /// </summary>
        public static readonly TimeSpan StartTimeoutPeriod = TimeSpan.FromSeconds(300);

        /// <summary>
        /// Timeout for stopping the service
        /// </summary>
        public static readonly TimeSpan ShutdownTimeoutPeriod = TimeSpan.FromSeconds(30);
        #endregion


    }
}
