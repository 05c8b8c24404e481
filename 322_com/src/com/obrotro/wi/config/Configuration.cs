/*
 * Serves as the abstract root of a site configuration. Its constructor creates each
 * sub-configuration, both farm maps and the farm list, so those members are non-null from the
 * start. Version, SiteId and Settings are left null until assigned. Roaming-user support is
 * inferred from the farm groups map, and the farm list setter refuses null, so MPSFarmConfigs
 * never returns null.
 */
using System.Collections.Generic;
using System.Globalization;
using com.obrotro.wing.config;
using System;

namespace com.obrotro.wi.config
{
    public abstract class Configuration
    {
        private List<MPSFarmConfig> mpsFarms = new List<MPSFarmConfig>();

        protected Configuration()
        {
            // The locale is captured from the UI culture at construction time, not read later.
            this.DefaultLocale = CultureInfo.CurrentUICulture;
            this.AuthenticationConfiguration = new AuthenticationConfiguration();
            this.DiagnosticLoggerConfiguration = new DiagnosticLoggerConfiguration();
            this.DMZRoutingPolicy = new ConnectionRoutingPolicy();
            this.ClientProxyPolicy = new ClientProxyPolicy();
            this.GlobalConfig = new GlobalConfiguration();
            this.FarmGroups = new Dictionary<string, HashSet<string>>();
            this.ZoneFarms = new Dictionary<string, HashSet<string>>();
        }

        /// <summary>
        /// Roaming is on exactly when at least one farm group entry exists, whatever its set of
        /// farms holds.
        /// </summary>
        public bool IsRoamingUserEnabled() 
        {
            return (FarmGroups.Count > 0);
        }

        /// <summary>
        /// The private setters fix these map instances, so callers change their contents but cannot
        /// replace them.
        /// </summary>
        public Dictionary<string, HashSet<string>> FarmGroups { get; private set; }
        public Dictionary<string,HashSet<string>> ZoneFarms { get; private set; }
        public string Version { get; set; }
        public CultureInfo DefaultLocale { get; set; }
        public string SiteId { get; set; }
        public Dictionary<string, string> Settings { get; set; }
        public GlobalConfiguration GlobalConfig { get; set; }

        public List<MPSFarmConfig> MPSFarmConfigs
        {
            get { return this.mpsFarms; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                this.mpsFarms = value;
            }
        }

        /// <summary>
        /// These four sub-objects are assigned only by the constructor, so each derived
        /// configuration keeps its own instances.
        /// </summary>
        public ConnectionRoutingPolicy DMZRoutingPolicy { get; private set; }
        public ClientProxyPolicy ClientProxyPolicy { get; private set; }
        public DiagnosticLoggerConfiguration DiagnosticLoggerConfiguration { get; private set; }
        public AuthenticationConfiguration AuthenticationConfiguration { get; private set; }

    }
}
