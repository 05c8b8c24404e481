namespace Obrotro.DeliveryServices.ProtocolTransitionService.Installer
{
    #region

    using System;
    using Framework.Diagnostics;

    #endregion

    /// <summary>
    /// This class contains various constants
    /// </summary>
    public static class Constants
    {
        #region PTS Add/Remove Noun Name for Cmdlets

        /// <summary>
        /// Feature instance noun for PTS in DS
        /// </summary>
        public const string PROTOCOL_TRANSITION_SERVICE_NOUN = "DSProtocolTransitionService";

        #endregion

        #region ID's & Keys

        /// <summary>
        /// This Id is used to reference the protocol transition feature class. This ID is constant.
        /// </summary>
        public const string ProtocolTransitionClassId = "D2AC8C84-AC1E-4C45-9CBA-BD0A71E4DCB9";

        /// <summary>
        /// The Deployment key is used reference the deployment directory argument in the dictionary of arguments required to create an instance 
        /// </summary>
        public const string DeployFolderKey = "DeployFolder";

        /// <summary>
        /// The create default event source key is used reference the create default event source directory argument in the dictionary of arguments required to create an instance 
        /// </summary>
        public const string CreateDefualtEventSourceKey = "CreateDefaultEventSource";

        /// <summary>
        /// The event source key is used reference the event source argument in the dictionary of arguments required to create an instance 
        /// </summary>
        public const string EventSourceKey = "EventSource";

        /// <summary>
        /// The start service key is used reference the argument that instructs the creation process to start the services created
        /// </summary>
        public const string StartServiceKey = "StartService";

        #endregion

        #region File Paths

        /// <summary>
        /// The Service host exe
        /// </summary>
        public const string ServiceExeName = "Obrotro.DeliveryServices.ProtocolTransition.ServiceHost.exe";

        /// <summary>
        /// The Protocol Transitions Service host configuration filename
        /// </summary>
        public const string ConfigurationFilename = "Obrotro.DeliveryServices.ProtocolTransition.ServiceHost.exe.config";        

        #endregion

        #region Service Properties

        /// <summary>
        /// The name of the windows service
        /// </summary>
        public const string WindowsServiceName = "Obrotro Protocol Transition Service";

        /// <summary>
        /// The name of the access group for the protocol transition service
        /// </summary>
        public const string AccessGroupName = "ObrotroPTServiceUsers";

        /// <summary>
        /// The default start timeout period for the service
        /// </summary>
        public static readonly TimeSpan StartTimeoutPeriod = TimeSpan.FromSeconds(300);

        /// <summary>
        /// Default stop timeout period for the service
        /// </summary>
        public static readonly TimeSpan ShutdownTimeoutPeriod = TimeSpan.FromSeconds(30);

        #endregion
    }
}
