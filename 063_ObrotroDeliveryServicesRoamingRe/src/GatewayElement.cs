/*
 * Maps one roaming gateway definition between the application's configuration file and the
 * RoamingGateway model. Each property reads and writes the ConfigurationElement indexer under one
 * of the name constants below, so the stored values are the attribute and child-element names in
 * the file. Set copies a RoamingGateway into these properties, turning enums and URIs into
 * strings. Get builds a new RoamingGateway from them, parsing those strings back. A value written
 * by Set is therefore expected to parse again in Get, and an edited file value that no longer
 * parses makes Get throw.
 */
using System;
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Security.Certificates.Configuration;
using Obrotro.StoreFront;
using Obrotro.StoreFront.Model.Common;
using Obrotro.StoreFront.Model.Roaming;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    public class GatewayElement : ConfigurationElement, IConfigManagement
    {
        /// <summary>
        /// These strings are the names as they appear in the configuration file, so renaming one
        /// stops existing files from being read into that property.
        /// </summary>
        private const string IDAttributeName = "id";
        private const string NameAttributeName = "name";
        private const string DefaultAttributeName = "default";
        private const string EditionAttributeName = "edition";
        private const string VersionAttributeName = "version";
        private const string AuthAttributeName = "auth";
        private const string SmartCardFallbackAttributeName = "smartcardfallback";
        private const string LocationElementName = "location";
        private const string GslbLocationElementName = "gslbLocation";
        private const string DeploymentModeAttributeName = "deployment";
        private const string ClusterNodesElementName = "clusternodes";
        private const string CallbackURLElementName = "callbackurl";
        private const string SilentAuthenticationURLsElementName = "silentauthenticationurls";
        private const string SecureTicketAuthorityURLsElementName = "secureticketauthorityurls";
        private const string RequestTicketTwoSTAAttributeName = "requesttickettwosta";
        private const string SessionReliabilityAttributeName = "sessionreliability";
        private const string IPAddressAttributeName = "ipaddress";
        private const string RWModeAttributeName = "rwmode";
        private const string StasBypassDurationAttributeName = "stasBypassDuration";
        private const string StasUseLoadBalancingAttributeName = "stasUseLoadBalancing";
        private const string ByPassFailedAttributeName = "byPassFailed";
        private const string NetScalerImportAttributeName = "netScalerImport";
        private const string NetScalerTrustCertsAttributeName = "netScalerTrustCertificates";
        private const string NetScalerGatewayModeAttributeName = "netScalerGatewayMode";
        /// <summary>
        /// As the key, ID identifies this element among its siblings in a configuration element
        /// collection; an element without the attribute gets "1".
        /// </summary>
        [ConfigurationProperty(IDAttributeName, IsKey = true, IsRequired = true, DefaultValue = "1")]
        [PathNameProperty]
        public string ID
        {
            get
            {
                return base[IDAttributeName] as string;
            }
            set
            {
                base[IDAttributeName] = value;
            }
        }
        [ConfigurationProperty(NameAttributeName, IsKey = false, IsRequired = true, DefaultValue = "_")]
        [PathNameProperty]
        public string Name
        {
            get
            {
                return base[NameAttributeName] as string;
            }
            set
            {
                base[NameAttributeName] = value;
            }
        }
        [ConfigurationProperty(DefaultAttributeName, IsRequired = false, DefaultValue = false)]
        public bool Default
        {
            get
            {
                return (bool)base[DefaultAttributeName];
            }
            set
            {
                base[DefaultAttributeName] = value;
            }
        }
        /// <summary>
        /// Get parses this string as an Edition enum name, ignoring case, so the stored value,
        /// including this default, must name a member of that enum.
        /// </summary>
        [ConfigurationProperty(EditionAttributeName, IsRequired = false, DefaultValue = "Enterprise")]
        public string Edition
        {
            get
            {
                return (string)base[EditionAttributeName];
            }
            set
            {
                base[EditionAttributeName] = value;
            }
        }
        /// <summary>
        /// Get parses this string as a GatewayVersion name, so any stored value, including the
        /// default, must name a member of that enum or Get throws.
        /// </summary>
        [ConfigurationProperty(VersionAttributeName, IsRequired = true, DefaultValue = "Version10_0_69_4")]
        public string Version
        {
            get
            {
                return (string)base[VersionAttributeName];
            }
            set
            {
                base[VersionAttributeName] = value;
            }
        }
        /// <summary>
        /// Set stores the GatewayLogonType name here through ToString, and Get parses it back
        /// case-insensitively, so "none" and "None" give the same value.
        /// </summary>
        [ConfigurationProperty(AuthAttributeName, IsRequired = false, DefaultValue = "None")]
        public string Auth
        {
            get
            {
                return (string)base[AuthAttributeName];
            }
            set
            {
                base[AuthAttributeName] = value;
            }
        }
        /// <summary>
        /// Uses the same GatewayLogonType enum as Auth, with the same ToString and parse round
        /// trip.
        /// </summary>
        [ConfigurationProperty(SmartCardFallbackAttributeName, IsRequired = false, DefaultValue = "None")]
        public string SmartCardFallback
        {
            get
            {
                return base[SmartCardFallbackAttributeName] as string;
            }
            set
            {
                base[SmartCardFallbackAttributeName] = value;
            }
        }
        [ConfigurationProperty(IPAddressAttributeName, IsKey = false, IsRequired = false, DefaultValue = "")]
        public string IPAddress
        {
            get
            {
                return base[IPAddressAttributeName] as string;
            }
            set
            {
                base[IPAddressAttributeName] = value;
            }
        }
        [ConfigurationProperty(RWModeAttributeName, IsKey = false, IsRequired = false, DefaultValue = "NONE")]
        public string RWMode
        {
            get
            {
                return base[RWModeAttributeName] as string;
            }
            set
            {
                base[RWModeAttributeName] = value;
            }
        }
        /// <summary>
        /// Set stores the gateway URI's absolute form in Path, and Get turns an empty or missing
        /// Path into a null Uri.
        /// </summary>
        [ConfigurationProperty(LocationElementName, IsRequired = false)]
        public LocationElement Location
        {
            get
            {
                return base[LocationElementName] as LocationElement;
            }
            set
            {
                base[LocationElementName] = value;
            }
        }
        /// <summary>
        /// Handled like Location: Set writes a null element when the gateway has no GSLB URI, and
        /// Get returns null for an empty Path.
        /// </summary>
        [ConfigurationProperty(GslbLocationElementName, IsRequired = false)]
        public OptionalLocationElement GslbLocation
        {
            get
            {
                return base[GslbLocationElementName] as OptionalLocationElement;
            }
            set
            {
                base[GslbLocationElementName] = value;
            }
        }
        [ConfigurationProperty(DeploymentModeAttributeName, IsRequired = false, DefaultValue = "Appliance")]
        public string DeploymentMode
        {
            get
            {
                return (string)base[DeploymentModeAttributeName];
            }
            set
            {
                base[DeploymentModeAttributeName] = value;
            }
        }
        /// <summary>
        /// Neither Set nor Get touches this collection, so cluster nodes stay as they are in the
        /// file when a gateway is saved.
        /// </summary>
        [ConfigurationProperty(ClusterNodesElementName, IsRequired = false)]
        public ServerAddressElementCollection ClusterNodes
        {
            get
            {
                return base[ClusterNodesElementName] as ServerAddressElementCollection;
            }
            set
            {
                base[ClusterNodesElementName] = value;
            }
        }
        /// <summary>
        /// Stored as an absolute URI string; Get treats null or empty as no callback rather than
        /// calling the Uri constructor on it.
        /// </summary>
        [ConfigurationProperty(CallbackURLElementName, IsRequired = false)]
        public string CallbackURL
        {
            get
            {
                return base[CallbackURLElementName] as string;
            }
            set
            {
                base[CallbackURLElementName] = value;
            }
        }
        /// <summary>
        /// Like ClusterNodes, this collection is not copied by Set or Get.
        /// </summary>
        [ConfigurationProperty(SilentAuthenticationURLsElementName, IsRequired = false)]
        public LocationElementCollection SilentAuthenticationURLs
        {
            get
            {
                return base[SilentAuthenticationURLsElementName] as LocationElementCollection;
            }
            set
            {
                base[SilentAuthenticationURLsElementName] = value;
            }
        }
        /// <summary>
        /// Set clears and refills this collection from the gateway, and Get reads it back in the
        /// same order.
        /// </summary>
        [ConfigurationProperty(SecureTicketAuthorityURLsElementName, IsRequired = false)]
        public StaLocationElementCollection SecureTicketAuthorityURLs
        {
            get
            {
                return base[SecureTicketAuthorityURLsElementName] as StaLocationElementCollection;
            }
            set
            {
                base[SecureTicketAuthorityURLsElementName] = value;
            }
        }
        [ConfigurationProperty(SessionReliabilityAttributeName, IsRequired = false, DefaultValue = false)]
        public bool SessionReliability
        {
            get
            {
                return (bool)base[SessionReliabilityAttributeName];
            }
            set
            {
                base[SessionReliabilityAttributeName] = value;
            }
        }
        [ConfigurationProperty(RequestTicketTwoSTAAttributeName, IsRequired = false, DefaultValue = false)]
        public bool RequestTicketTwoSTA
        {
            get
            {
                return (bool)base[RequestTicketTwoSTAAttributeName];
            }
            set
            {
                base[RequestTicketTwoSTAAttributeName] = value;
            }
        }
        [ConfigurationProperty(StasUseLoadBalancingAttributeName, IsRequired=false, DefaultValue=false)]
        public bool StasUseLoadBalancing
        {
            get
            {
                return (bool)base[StasUseLoadBalancingAttributeName];
            }
            set
            {
                base[StasUseLoadBalancingAttributeName] = value;
            }
        }
        /// <summary>
        /// The default uses the TimeSpan d.hh:mm:ss form, so "0.01:00:00" is zero days and one
        /// hour; the validator rejects a non-positive duration.
        /// </summary>
        [ConfigurationProperty(StasBypassDurationAttributeName, IsRequired=false, DefaultValue="0.01:00:00")]
        [PositiveTimeSpanValidator]
        public virtual TimeSpan StasBypassDuration
        {
            get { return (TimeSpan)base[StasBypassDurationAttributeName]; }
            set { base[StasBypassDurationAttributeName] = value; }
        }
        /// <summary>
        /// Set and Get do not copy this flag, so it keeps the value from the file or the default
        /// true.
        /// </summary>
        [ConfigurationProperty(ByPassFailedAttributeName, IsRequired = false, DefaultValue = true)]
        public bool BypassFailedSTA
        {
            get
            {
                return (bool)base[ByPassFailedAttributeName];
            }

            set
            {
                base[ByPassFailedAttributeName] = value;
            }
        }
        /// <summary>
        /// No DefaultValue is given here, unlike the other flags.
        /// </summary>
        [ConfigurationProperty(NetScalerImportAttributeName, IsKey = false, IsRequired = false)]
        public bool NetScalerImport
        {
            get { return (bool)base[NetScalerImportAttributeName]; }
            set { base[NetScalerImportAttributeName] = value; }
        }
        /// <summary>
        /// This collection converts itself to and from the model's certificate type through its own
        /// Set and Get.
        /// </summary>
        [ConfigurationProperty(NetScalerTrustCertsAttributeName, IsKey = false, IsRequired = false)]
        public CertificateCollection NetScalerTrustCertificates
        {
            get { return base[NetScalerTrustCertsAttributeName] as CertificateCollection; }
            set { base[NetScalerTrustCertsAttributeName] = value; }
        }
        [ConfigurationProperty(NetScalerGatewayModeAttributeName, IsKey = false, IsRequired = false)]
        public string NetScalerGatewayMode
        {
            get { return (string)base[NetScalerGatewayModeAttributeName]; }
            set { base[NetScalerGatewayModeAttributeName] = value; }
        }
        /// <summary>
        /// Overwrites this element's values with those of the given gateway; Get is the reverse
        /// step.
        /// </summary>
        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }
            // The as cast yields null for any IConfigObject that is not a RoamingGateway, and the
            // next check throws for that case.
            var gateway = configurationObject as RoamingGateway;
            if (gateway == null)
            {
                throw new NullReferenceException("Gateway");
            }
            Name = gateway.Name;
            // Enum values are kept as their names, which Get later parses back with Enum.Parse.
            Auth = gateway.Logon.ToString();
            // A null callback URI is stored as null; any other is stored as its AbsoluteUri
            // string.
            CallbackURL = gateway.CallbackUrl == null ? null : gateway.CallbackUrl.AbsoluteUri;
            Default = gateway.Default;
            DeploymentMode = gateway.Deployment;
            ID = gateway.Id;
            Edition = gateway.Edition.ToString();
            IPAddress = gateway.IpAddress;
            Location = gateway.Location == null ? null : new LocationElement { Path = gateway.Location.AbsoluteUri };
            GslbLocation = gateway.GslbLocation == null ? null : new OptionalLocationElement { Path = gateway.GslbLocation.AbsoluteUri };
            RWMode = gateway.RWMode;
            RequestTicketTwoSTA = gateway.RequestTicketTwoStas;
            SessionReliability = gateway.SessionReliability;
            SmartCardFallback = gateway.SmartCardFallback.ToString();
            Version = gateway.Version.ToString();
            StasUseLoadBalancing = gateway.StasUseLoadBalancing;
            StasBypassDuration = gateway.StasBypassDuration;
            NetScalerImport = gateway.NetScalerImport;
            NetScalerGatewayMode = gateway.NetScalerGatewayMode;
            // Clearing first makes Set replace the authority list instead of appending to what was
            // loaded from the file.
            SecureTicketAuthorityURLs.Clear();

            foreach (var sta in gateway.SecureTicketAuthorityUrls)
            {
                // Each authority keeps four values: its URL in Path, its authority id, the
                // validation flag and the validation secret.
                SecureTicketAuthorityURLs.Add(new StaLocationElement { Path = sta.StaUrl, AuthorityId = sta.AuthorityId, StaValidationEnabledBool = sta.StaValidationEnabled, StaValidationSecret = sta.StaValidationSecret });
            }
            NetScalerTrustCertificates.Set(gateway.NetScalerTrustCertificates);
        }
        /// <summary>
        /// Builds a new RoamingGateway from the stored values on each call, so changes to the
        /// returned object do not reach this element until Set is called.
        /// </summary>
        public IConfigObject Get()
        {
            // The Edition enum is written with global:: because, inside this class, the bare name
            // Edition refers to the string property. Each Enum.Parse call passes true to ignore
            // case and throws ArgumentException for a name that is not in the enum.
            var gateway = new RoamingGateway(ID)
            {
                Name = Name,
                Logon =
                    (GatewayLogonType)Enum.Parse(typeof(GatewayLogonType), Auth, true),
                CallbackUrl =
                    !string.IsNullOrEmpty(CallbackURL) ? new Uri(CallbackURL) : null,
                Default = Default,
                Deployment = DeploymentMode,
                Edition =
                    (global::Obrotro.StoreFront.Model.Roaming.Edition)Enum.Parse(typeof(global::Obrotro.StoreFront.Model.Roaming.Edition), Edition, true),
                IpAddress = IPAddress,
                Location = !string.IsNullOrEmpty(Location.Path) ? new Uri(Location.Path) : null,
                GslbLocation = !string.IsNullOrEmpty(GslbLocation.Path) ? new Uri(GslbLocation.Path) : null,
                RWMode = RWMode,
                RequestTicketTwoStas = RequestTicketTwoSTA,
                SessionReliability = SessionReliability,
                SmartCardFallback =
                    (GatewayLogonType)
                    Enum.Parse(typeof(GatewayLogonType), SmartCardFallback, true),
                Version =
                    (GatewayVersion)
                    Enum.Parse(typeof(GatewayVersion), Version, true),
                StasUseLoadBalancing = StasUseLoadBalancing,
                StasBypassDuration = StasBypassDuration,
                NetScalerImport = NetScalerImport,
                NetScalerGatewayMode = NetScalerGatewayMode,
                NetScalerTrustCertificates = (Certificates)NetScalerTrustCertificates.Get()
            };

            // The authority list is filled after construction through AddRange, since the object
            // initializer only assigns properties. Each entry becomes a SecureTicketAuthorityUrl
            // built from the same four values that Set wrote.
            gateway.SecureTicketAuthorityUrls.AddRange(SecureTicketAuthorityURLs.Entries().Select(
                    sta => new SecureTicketAuthorityUrl(sta.AuthorityId, sta.Path, sta.StaValidationEnabledBool, sta.StaValidationSecret)).ToList());
            return gateway;
        }
    }
}
