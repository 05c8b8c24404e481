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
    }
}
