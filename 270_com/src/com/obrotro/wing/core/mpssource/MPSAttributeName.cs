namespace com.obrotro.wing.core.mpssource
{
    /// <summary>
    /// Class to hold all the attribute names that publishers can attach to Resources for Mobility Pack.
    /// </summary>
    ///
    public static class MPSAttributeName
    {
        /// <summary>
        /// The resource attribute name constant to be used for the App Display Size.
        /// </summary>
        public const string APP_DISPLAY_SIZE = "Obrotro.MPS.AppDisplaySize";

        /// <summary>
        /// The resource attribute name constant to be used for the Color Depth.
        /// </summary>
        public const string COLOR_DEPTH = "Obrotro.MPS.ColorDepth";

        /// <summary>
        /// The resource attribute name constant to be used for the Audio Quality.
        /// </summary>
        public const string AUDIO_QUALITY = "Obrotro.MPS.AudioQuality";

        /// <summary>
        /// The resource attribute name constant to be used for Encryption Level.
        /// </summary>
        public const string ENCRYPTION = "Obrotro.MPS.Encryption";

        /// <summary>
        /// The resource attribute name constant to be used for showing the resource on the desktop Config.
        /// </summary>
        ///
        /// <remarks>
        /// Default is false.
        /// </remarks>
        public const string SHOW_ON_DESKTOP = "Obrotro.MPS.ShowOnDesktop";

        /// <summary>
        /// The resource attribute name constant to be used for showing the resource on the client desktop Start Menu.
        /// </summary>
        ///
        /// <remarks>
        /// Default is false.
        /// </remarks>
        public const string START_MENU_SHOW = "Obrotro.MPS.StartMenu.Show";

        /// <summary>
        /// The resource attribute name constant to be used for specifying the (optional) starting Start Menu level.
        /// </summary>
        ///
        /// <remarks>
        /// Valid values are "apps", "desktops", or "folders".
        /// </remarks>
        public const string START_MENU_ROOT = "Obrotro.MPS.StartMenu.Root";

        /// <summary>
        /// The resource attribute name constant to be used for specifying the resource's location in the Start Menu.
        /// </summary>
        public const string START_MENU_PATH = "Obrotro.MPS.StartMenu.Path";

        /// <summary>
        /// These are const, so their values are copied into any assembly that uses them. Changing
        /// one requires rebuilding every caller.
        /// </summary>
        public const string PUBLISHER_NAME = "Obrotro.MPS.PublisherName";
        public const string SSL_ENABLED = "Obrotro.MPS.SSLEnabled"; // default is false
        public const string REMOTE_ACCESS_ENABLED = "Obrotro.MPS.RemoteAccessEnabled"; // default is false
        public const string COOKIES = "Obrotro.MPS.Cookies"; // default is undefined

        public const string HOST_ID = "Obrotro.MPS.HostId";
        public const string HOST_ID_TYPE = "Obrotro.MPS.HostId.Type";

        public const string SESSION_ID = "Obrotro.MPS.SessionId";
        public const string SESSION_STATE = "Obrotro.MPS.SessionState";
        public const string SESSION_RESOURCE_TYPE = "Obrotro.MPS.SessionResourceType";

        public const string PLAYS_MIME_TYPE = "Obrotro.MPS.PlaysMIMEType";
        public const string PLAYS_FILE_EXTENSION = "Obrotro.MPS.PlaysFileExtension";

        /// <summary>
        /// Read and written as multiple FileType values, not as a single value.
        /// </summary>
        public const string PLAYS_FILE_TYPE = "Obrotro.MPS.PlaysFileType"; // default is undefined

        public const string APP_IS_DESKTOP = "Obrotro.MPS.AppIsDesktop"; // default is false

        public const string FOLDER_HAS_DESKTOP = "Obrotro.MPS.FolderHasDesktop";

        public const string SEQUENCE_NUMBER = "Obrotro.MPS.SequenceNumber"; // default is undefined

        public const string SERVER_TYPE = "Obrotro.MPS.ServerType"; // default is undefined

        /// <summary>
        /// Multi-valued. AppendAccessClientType adds to it one value at a time.
        /// </summary>
        public const string ACCESS_CLIENT = "Obrotro.MPS.AccessClient";

        public const string RADE_INITIAL_APP = "Obrotro.MPS.RadeInitialApp";
        public const string RADE_EXTRA_CMD_LINE = "Obrotro.MPS.RadeExtraCmdLine";
        public const string RADE_RUN_SAFER_LEVEL = "Obrotro.MPS.RadeRunSaferLevel"; // default is undefined
        public const string RADE_OFFLINE_MODE = "Obrotro.MPS.RadeOfflineMode";
        public const string RADE_LICENSE_TYPE = "Obrotro.MPS.RadeLicenseType"; // default is undefined

        public const string DESKTOP_CAN_POWER_OFF = "Obrotro.MPS.DesktopCanPowerOff"; // default is false

        public const string DESKTOP_ASSIGNMENT_TYPE = "Obrotro.MPS.DesktopAssignmentType"; // default is undefined

        public const string DESKTOP_HOST_NAME = "Obrotro.MPS.DesktopHostName"; // default is undefined

        /// <summary>
        /// Note that the stored key is lowercase "applimit", unlike the PascalCase keys around it.
        /// Readers must use this exact string.
        /// </summary>
        public const string VPREFER_APP_LIMIT = "Obrotro.MPS.applimit";

        public const string VPREFER_PATH = "Obrotro.MPS.Path";

        public const string VPREFER_COMMAND_LINE_ARGUMENT = "Obrotro.MPS.CommandLineArgument";

        public const string VPREFER_WORKING_DIRECTORY = "Obrotro.MPS.WorkingDirectory";

        public const string HAS_CLIENT_HOSTED_APPS = "Obrotro.MPS.HasClientHostedApps";

        public const string USE_RTWIMODE = "Obrotro.MPS.UseRTWIMode";

        public const string USE_CONNECTION_BAR = "Obrotro.MPS.UseConnectionBar";

        public const string INITIAL_APP_RESOURCE_ID = "Obrotro.MPS.InitialAppResourceId";

        public const string INITIAL_APP_RESOURCE_AGGREGATED = "Obrotro.MPS.InitialAppResourceAggregated";
        
        /// <summary>
        /// The resource attribute name constant to provide the Zone Ids for the app
        /// </summary>
        public const string APP_ZONE_IDS = "Obrotro.MPS.ZoneIds";
    }
}
