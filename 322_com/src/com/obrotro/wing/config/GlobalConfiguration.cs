using System;
using System.Collections.Generic;
using com.obrotro.wing.core;
using com.obrotro.wing.types;
using PublicAPI.WingAPI.config;
using static com.obrotro.sslsdk.dotnet.ConnectionModel;

namespace com.obrotro.wing.config
{
    /// <summary>
    /// The settings every farm of a site shares (addressing, timeouts, health checks, icons,
    /// filtering, leasing). The parser sets only what the configuration names.
    /// </summary>
    public class GlobalConfiguration
    {
        public GlobalConfiguration()
        {
            this.LeasingConfiguration = new LeasingConfiguration();
            this.ClientTypes = new List<ClientType>();
        }

        public MPSAddressingType MPSAddressResolutionType { get; set; }
        public SSLConnectionMode RequestClientSSLMode { get; set; }
        public bool TrustClientSuppliedAddresses { get; set; }
        public bool SocketPooling { get; set; }
        public int RequestLimitCount { get; set; }
        public int NetworkTimeoutMillis { get; set; }
        public int NetworkConnectTimeoutMillis { get; set; }
        public RevocationPolicyTypes CertRevocationPolicy { get; set; }
        public TimeSpan BackgroundHealthCheckPollingPeriod { get; set; }

        /// <summary>Farms are checked in the background only when a polling period is set.</summary>
        public bool BackgroundHealthCheckPollingEnabled
        {
            get { return this.BackgroundHealthCheckPollingPeriod > TimeSpan.Zero; }
        }

        /// <summary>The sockets each pool keeps open when socket pooling is on.</summary>
        public int NumberOfPooledSockets { get; set; }

        /// <summary>Desktops are listed and launched as applications.</summary>
        public bool TreatDesktopsAsApps { get; set; }

        /// <summary>The name of the registered provider of VDA logon data; none when empty.</summary>
        public string VdaLogonDataProviderName { get; set; }

        /// <summary>Which full-size icon data is asked of the farms.</summary>
        public FullIconDataType RequestFullIconDataByPreference { get; set; }

        /// <summary>Farms are enumerated concurrently when the settings allow it.</summary>
        public bool AsyncEnumerationSupport { get; set; }

        /// <summary>The explicit authenticator that checks credentials before concurrent enumeration.</summary>
        public string AsyncEnumerationAuthenticator { get; set; }

        /// <summary>The most farms enumerated at once; 0 for no limit.</summary>
        public int AsyncMaximumEnumerations { get; set; }

        /// <summary>The farms requiring authentication needed before enumeration runs concurrently; 0 for no minimum.</summary>
        public int AsyncMinimumFarmCount { get; set; }
        public bool AdvancedHealthCheck { get; set; }
        public MultiFarmAuthMode MultiFarmAuthenticationMode { get; set; }
        public bool SuppressDuplicateResources { get; set; }
        public bool OverlayAutologonCredsWithTicket { get; set; }
        public bool RequireLaunchReference { get; set; }
        public bool OverrideIcaClientname { get; set; }
        public bool IsNoLoadBias { get; set; }
        public bool ShowDesktopViewer { get; set; }
        public bool AllowSpecialFolderRedirection { get; set; }
        public HighColorIcons RequestedHighColorIconSizes { get; set; }
        public bool AdvancedRadeRequestValidation { get; set; }
        public ResourceFiltering ResourceFiltering { get; set; }
        public LeasingConfiguration LeasingConfiguration { get; private set; }

        /// <summary>The client types the site's access methods allow.</summary>
        public List<ClientType> ClientTypes { get; set; }
    }
}
