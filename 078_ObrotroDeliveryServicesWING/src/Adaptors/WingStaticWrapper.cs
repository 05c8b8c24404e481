using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Web;
using com.obrotro.wi.config;
using com.obrotro.wi.config.auth;
using com.obrotro.wi.types;
using com.obrotro.wing;
using com.obrotro.wing.config;
using com.obrotro.wing.core;
using com.obrotro.wing.core.mpssourceimpl;
using com.obrotro.wing.types;
using PublicAPI.coreapi;

namespace Obrotro.DeliveryServices.WING.Adaptors
{
    /// <summary>
    /// Represents a static wrapper arount the WING 5.3 public APIs and static initialization methods
    /// After this object is constructed it will be fully initialized for processing Wing
    /// calls
    /// </summary>
    public class WingStaticWrapper : IStaticWrapper
    {
        #region Static Fields
        /// <summary>
        /// Shared by every wrapper, so farms with the same name reuse one cached source across
        /// wrappers.
        /// </summary>
        private static readonly MpsSourcesFactory mpsSourcesFactory = new MpsSourcesFactory();
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="WingStaticWrapper"/> class
        /// </summary>
        /// <param name="configSettings">
        /// Contains the key value pairs of all the settings needed to configure Wing
        /// </param>
        public WingStaticWrapper(Dictionary<string, string> configSettings)
        {
            // The order matters: the auth and WING configurations are both derived from the parsed
            // WIConfiguration.
            WIConfiguration wiConfig = WingStaticWrapper.BuildConfiguration(configSettings);
            this.Configuration = WingStaticWrapper.BuildWingConfiguration(wiConfig);
            this.AuthenticationConfiguration = BuildWingAuthConfiguration(wiConfig, configSettings);
            this.StaticEnvironmentAdaptor = new WingStaticEnvAdaptor();

            // WingList is the set of sources common to all stores configured in Wing.
            Collection<ISource> sources = mpsSourcesFactory.BuildSources(this.StaticEnvironmentAdaptor, this.Configuration, null);

            // Note that we could also pick only the proxied farms to do this, as only those use sessions, the non-proxied ones do not contain any sessions.
            this.Farms = ExtractFarms(sources).ToArray();
            // This constructor builds no engine, so Engine stays null and
            // AppAccessMethodConfiguration is never set.
            this.Engine = null;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WingStaticWrapper"/> class
        /// </summary>
        /// <param name="configSettings">
        /// Contains the key value pairs of all the settings needed to configure Wing
        /// </param>
        /// <param name="providerChainConfig">The provider chain config information</param>
        public WingStaticWrapper(Dictionary<string, string> configSettings, string providerChainConfig)
        {
            WIConfiguration wiConfiguration = WingStaticWrapper.BuildConfiguration(configSettings);
            this.Configuration = WingStaticWrapper.BuildWingConfiguration(wiConfiguration);
            this.AppAccessMethodConfiguration = wiConfiguration.AppAccessMethodConfiguration;
            this.AuthenticationConfiguration = BuildWingAuthConfiguration(wiConfiguration, configSettings);
            this.StaticEnvironmentAdaptor = new WingStaticEnvAdaptor();

            DsProviderChainBuilder builder = new DsProviderChainBuilder(providerChainConfig, this.StaticEnvironmentAdaptor, this.Configuration);
            // The engine must exist before its farms can be searched for below.
            this.Engine = BuildEngine(builder);

            // Note that we could also pick only the proxied farms to do this, as only those use sessions, the non-proxied ones do not contain any sessions.
            this.Farms = ExtractFarms(this.Engine).ToArray();
        }

        /// <summary>
        /// Gets the static environment adaptor for this wing
        /// </summary>
        public StaticEnvironmentAdaptor StaticEnvironmentAdaptor { get; private set; }

        /// <summary>
        /// Gets the WING wrapper's wing farms
        /// </summary>
        /// <remarks>
        /// These will be the source server farms, NOT the store farms.  For example, for a simple site configuration, this will 
        /// be the XA farm that all the application store farms connect to
        /// </remarks>
        public ISource[] Farms { get; private set; }

        /// <summary>
        /// Gets the wing wrapper engine as an ISource
        /// </summary>
        public IProvider Engine { get; private set; }

        /// <summary>
        /// Gets the WING 5.3 configuration
        /// </summary>
        public com.obrotro.wing.config.Configuration Configuration { get; private set; }

        /// <summary>
        /// Gets the App Access Method configuration
        /// </summary>
        public AppAccessMethodConfiguration AppAccessMethodConfiguration { get; private set; }

        /// <summary>
        /// Gets various authentication settings
        /// </summary>
        public WingAuthenticationConfiguration AuthenticationConfiguration { get; private set; }

        /// <summary>
        /// Builds and initializes the complete WING WIConfiguration structure to pass to the WING engine.
        /// The resulting data structure represents part of a WING configuration.
        /// </summary>
        /// <param name="settings">
        /// The set of config values, typically read from a configuration file that need to e set in WING
        /// Key is uppercase
        /// </param>
        /// <returns>Configuration</returns>
        private static WIConfiguration BuildConfiguration(Dictionary<string, string> settings)
        {
            // Keys are upper-cased and values trimmed before parsing; a null value throws here.
            // The settings lookups made later use the original, untrimmed dictionary.
            Dictionary<string, string> trimmedSettings =
                settings.ToDictionary(kv => kv.Key.ToUpperInvariant(), kv => kv.Value.Trim());

            WIConfiguration config = ConfigurationParser.buildWIConfiguration(trimmedSettings);

            // Handle all the fields, set in WIConfiguration in classes that can only be set here
            FullIconDataType requestFullIconDataByPreference = WingStaticWrapper.GetFullIconDataValue(settings, "requestFullIconData", FullIconDataType.FULL_ONLY);
            config.GlobalConfig.RequestFullIconDataByPreference = requestFullIconDataByPreference;

            return config;
        }

        /// <summary>
        /// Builds wing authentication config
        /// </summary>
        /// <param name="wiConfig">
        /// WIConfiguration
        /// </param>
        /// <param name="settings">
        /// Other configuration
        /// </param>
        /// <returns>
        /// Authentication configuration
        /// </returns>
        private static WingAuthenticationConfiguration BuildWingAuthConfiguration(WIConfiguration wiConfig, IDictionary<string, string> settings)
        {
            WingAuthenticationConfiguration authConfig = new WingAuthenticationConfiguration();

            // Get the configured authentication point data
            var authPoint = wiConfig.AuthenticationConfiguration.getAuthPoint() as WIAuthPoint;
            if (authPoint != null)
            {
                // Get the explicit auth configuration
                var explicitAuth = authPoint.getAuthMethod(WIAuthType.EXPLICIT) as ExplicitAuth;
                if (explicitAuth != null)
                {
                    // When no explicit auth method is configured, the two lists stay null, which
                    // the token validators do not allow for.
                    authConfig.RestrictDomains = explicitAuth.getDomainsRestricted();

                    // Figure out which credential format is allowed to be used
                    if (CredentialFormat.ALL.Equals(explicitAuth.getCredentialFormat()))
                    {
                        authConfig.CredentialFormat = WingCredentialFormat.All;
                    }
                    else if (CredentialFormat.UPN.Equals(explicitAuth.getCredentialFormat()))
                    {
                        authConfig.CredentialFormat = WingCredentialFormat.UPN;
                    }
                    else if (CredentialFormat.DOMAIN_USERNAME.Equals(explicitAuth.getCredentialFormat()))
                    {
                        authConfig.CredentialFormat = WingCredentialFormat.DomainUsername;
                    }

                    // Get the login domains and UPN suffixes
                    authConfig.LoginDomains = SafeParseStringList("loginDomains", settings) ?? new List<string>();
                    authConfig.UPNSuffixes = SafeParseStringList("upnSuffixes", settings) ?? new List<string>();
                }
            }

            return authConfig;
        }

        /// <summary>
        /// Builds WING engine.
        /// </summary>
        /// <param name="builder">Builder to build chain.</param>
        /// <returns>Instance of engine.</returns>
        public IProvider BuildEngine(DsProviderChainBuilder builder)
        {
            Dictionary<string, object> env = DsProviderChainBuilder.BuildParameters(null);

            IProvider[] sourceChains = builder.BuildSourceChains(null);
            // A single source chain is used directly, with no aggregator wrapped around it.
            IProvider aggregatorChain = sourceChains.Length == 1
                ? sourceChains[0]
                : builder.BuildAggregatorChain(sourceChains, env);
            IProvider globalTransformerChain = builder.BuildGlobalTransformerChain(aggregatorChain, env);
            return globalTransformerChain;
        }

        private static IEnumerable<ISource> ExtractFarms(IProvider provider)
        {
            IEnumerable<MPSSourceImpl> farms = ProviderUtilities.FindProvidersByType<MPSSourceImpl>(provider);
            // Distinct removes the same source met more than once within the chain.
            return farms.Cast<ISource>().Distinct();
        }

        private static IEnumerable<ISource> ExtractFarms(IEnumerable<ISource> providers)
        {
            // Each source is searched for the MPS sources it contains, and duplicates across
            // sources are removed.
            var extractedFarms = providers.SelectMany(ExtractFarms);
            return extractedFarms.Distinct();
        }

        /// <summary>
        /// Build the Wing configuration.  This only contains the data in the Configuration class.
        /// </summary>
        /// <param name="wiConfig">
        /// The overall wing configuration as read from configuration files.
        /// </param>
        /// <returns>
        /// The wing configuration
        /// </returns>
        private static com.obrotro.wing.config.Configuration BuildWingConfiguration(WIConfiguration wiConfig)
        {
            // return a clean configuration get just the Configuration parts of the Wing configuration
            var config = new com.obrotro.wing.config.Configuration()
                {
                    GlobalConfig = wiConfig.GlobalConfig,
                    MPSFarmConfigs = wiConfig.MPSFarmConfigs,
                    DMZRoutingPolicy = wiConfig.DMZRoutingPolicy,
                    ClientProxyPolicy = wiConfig.ClientProxyPolicy
                };
            return config;
        }

        /// <summary>
        /// Safe value parsing as a list
        /// </summary>
        /// <param name="key">
        /// The key to retrieve
        /// </param>
        /// <param name="settings">
        /// The settings to retrieve the key from
        /// </param>
        /// <returns>
        /// The safely parsed list
        /// </returns>
        private static List<string> SafeParseStringList(string key, IDictionary<string, string> settings)
        {
            string value;
            // An absent or null value returns null, so callers can tell it apart from an empty
            // list.
            if (settings.TryGetValue(key, out value) && value != null)
            {
                return ConfigurationParser.parseStringList(value);
            }

            return null;
        }

        /// <summary>
        /// Gets the FullIconDataValue
        /// </summary>
        /// <param name="settings">
        /// The settings
        /// </param>
        /// <param name="key">
        /// The key for the settings
        /// </param>
        /// <param name="defaultValue">
        /// The default value
        /// </param>
        /// <returns>
        /// The proper <see cref="FullIconDataType"/> from the settings or default value if it is not parsable.
        /// </returns>
        private static FullIconDataType GetFullIconDataValue(IDictionary<string, string> settings, string key, FullIconDataType defaultValue)
        {
            string iconDataSettingValue;
            // An empty, missing or unparsable value all give the default.
            return settings.TryGetValue(key, out iconDataSettingValue) && !string.IsNullOrEmpty(iconDataSettingValue) ? Enum.TryParse(iconDataSettingValue, true, out FullIconDataType iconData) ? iconData : defaultValue : defaultValue;
        }
    }
}
