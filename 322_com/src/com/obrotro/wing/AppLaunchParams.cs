using com.obrotro.wing.types;

namespace com.obrotro.wing
{
    /// <summary>
    /// The parameters of a resource launch that the launch behaviours read, starting with the client type launched.
    /// </summary>
    public class AppLaunchParams
    {
        public AppLaunchParams(ClientType launchClientType)
        {
            LaunchClientType = launchClientType;
        }

        public ClientType LaunchClientType { get; private set; }

        /// <summary>The client type the resource is launched with first; RADE resources stream.</summary>
        public ClientType PrimaryClientType { get; set; }

        /// <summary>Settings of this launch that take precedence over the user's preferences.</summary>
        public LaunchOverride LaunchOverride { get; set; } = new LaunchOverride();

        /// <summary>The key a farm handed back with "retry required", sent again with the retry.</summary>
        public string LaunchRetryKey { get; set; }

        public bool? IsPrelaunch { get; set; }
        public bool? DisableAutoLogoff { get; set; }
        public System.Guid? TenantId { get; set; }
        public string AnonymousUserId { get; set; }
        public bool SupportOfflineStreamingLaunch { get; set; }

        // Context values of the store the launch comes from.
        public string FeedGuid { get; set; }
        public string Product { get; set; }
        public string RestrictPoPs { get; set; }

        /// <summary>The name of the ICA template the launch asks for; null for the default.</summary>
        public string IcaTemplate { get; set; }

        /// <summary>ICA values that win over the ones the launch derives.</summary>
        public ICAFile IcaOverride { get; set; }

        /// <summary>
        /// Takes an ICA template as the launch's overrides: its values go into the ICA file, and its
        /// settings for the application (and its Application section) into the launch override
        /// ahead of the resource's own.
        /// </summary>
        public void ApplyIcaOverride(ICAFile icaFile, string appId)
        {
            IcaOverride = icaFile;
            LaunchOverride.UpdateWith(icaFile.convertToLaunchOverride(appId));
        }
    }
}
