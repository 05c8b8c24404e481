/*
 * Stores gateway-service settings as a configuration section and converts them to and from the
 * store model CloudGatewayService. The section holds flags, identifiers, two URLs, a ticket
 * lifetime, a discovery protocol and two zone lists, each zone list a ZonesElement of zone
 * children keyed by uid. Set copies every field from a CloudGatewayService onto the section and
 * replaces both zone lists whole; Get builds a new CloudGatewayService from the current values and
 * copies the zone uids into fresh arrays. ZoneElement and ZonesElement follow the same pattern as
 * the farm-list types, keyed by zone uid instead of farm name.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Configuration
{
    using System;
    using System.Configuration;
    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.StoreFront.Model.Store;
    using Obrotro.StoreFrontConfiguration.Interfaces;
    using System.Linq;

    public class GatewayServiceSection : ConfigurationSection, IConfigManagementSection
    {
        /// <summary>
        /// DefaultSectionName is the last segment of DefaultSectionPath.
        /// </summary>
        public static readonly string DefaultSectionPath = "obrotro.deliveryservices/gatewayService";
        public static readonly string DefaultSectionName = "gatewayService";

        private const string EnabledAttribute = "enabled";
        private const string GetGatewayServiceUrlName = "getGatewayServiceUrl";
        private const string CustomerIdName = "customerId";
        private const string InstanceIdName = "instanceId";
        private const string PrivateKeyName = "privateKey";
        private const string ServiceNameName = "serviceName";
        private const string StaServiceUrlName = "staServiceUrl";
        private const string StaTicketLifetimeName = "staTicketLifetime";
        private const string HandleZonesPropertyName = "handleZones";
        private const string IgnoreZonesPropertyName = "ignoreZones";
        private const string GatewayDiscoveryProtocolPropertyName = "gatewayDiscoveryProtocol";

        /// <summary>
        /// The validator lists only the https scheme, rejects fragments and accepts a missing
        /// value, which fits the empty default.
        /// </summary>
        [UriValidator(new[] { "https" }, AllowFragment = false, AllowMissing = true)]
        [ConfigurationProperty(GetGatewayServiceUrlName, IsRequired = false, DefaultValue = "")]
        public string GetGatewayServiceUrl
        {
            get { return base[GetGatewayServiceUrlName] as string; }
            set { this[GetGatewayServiceUrlName] = value; }
        }

        [ConfigurationProperty(CustomerIdName, IsRequired = false, DefaultValue = "")]
        public string CustomerId
        {
            get { return (string)(this[CustomerIdName]); }
            set { this[CustomerIdName] = value; }
        }

        [ConfigurationProperty(InstanceIdName, IsRequired = false, DefaultValue = "")]
        public string InstanceId
        {
            get { return (string)(this[InstanceIdName]); }
            set { this[InstanceIdName] = value; }
        }

        [ConfigurationProperty(PrivateKeyName, IsRequired = false, DefaultValue = "")]
        public string PrivateKey
        {
            get { return base[PrivateKeyName] as string; }
            set { this[PrivateKeyName] = value; }
        }

        [ConfigurationProperty(ServiceNameName, IsRequired = false, DefaultValue = "")]
        public string ServiceName
        {
            get { return base[ServiceNameName] as string; }
            set { this[ServiceNameName] = value; }
        }

        [ConfigurationProperty(GatewayDiscoveryProtocolPropertyName, IsRequired = false, DefaultValue = null)]
        public string GatewayDiscoveryProtocol
        {
            get { return base[GatewayDiscoveryProtocolPropertyName] as string; }
            set { this[GatewayDiscoveryProtocolPropertyName] = value; }
        }

        [UriValidator(new[] { "https" }, AllowFragment = false, AllowMissing = true)]
        [ConfigurationProperty(StaServiceUrlName, IsRequired = false, IsKey = true, DefaultValue = "")]
        public string StaServiceUrl
        {
            get { return base[StaServiceUrlName] as string; }
            set { this[StaServiceUrlName] = value; }
        }

        /// <summary>
        /// The configuration system converts the default string into a TimeSpan of one minute.
        /// </summary>
        [ConfigurationProperty(StaTicketLifetimeName, IsRequired = false, DefaultValue = "00:01:00")]
        public TimeSpan StaTicketLifetime
        {
            get { return (TimeSpan)base[StaTicketLifetimeName]; }
            set { base[StaTicketLifetimeName] = value; }
        }

        /// <summary>
        /// The default is the string "False", which the bool converter turns into false, so a
        /// missing attribute reads as disabled.
        /// </summary>
        [ConfigurationProperty(EnabledAttribute, IsRequired = false, DefaultValue = "False")]
        public bool Enabled
        {
            get { return (bool)base[EnabledAttribute]; }
            set { base[EnabledAttribute] = value; }
        }

        /// <summary>
        /// The model calls this SessionReliability; Set and Get translate between the two names.
        /// </summary>
        [ConfigurationProperty("enableSessionReliability", IsRequired = false, DefaultValue = false)]
        public bool EnableSessionReliability
        {
            get { return (bool)base["enableSessionReliability"]; }
            set { base["enableSessionReliability"] = value; }
        }

        [ConfigurationProperty(HandleZonesPropertyName, IsRequired = false, IsDefaultCollection = false, IsKey = false)]
        public ZonesElement HandleZones
        {
            get { return base[HandleZonesPropertyName] as ZonesElement; }
            set { base[HandleZonesPropertyName] = value; }
        }

        [ConfigurationProperty(IgnoreZonesPropertyName, IsRequired = false, IsDefaultCollection = false, IsKey = false)]
        public ZonesElement IgnoreZones
        {
            get { return base[IgnoreZonesPropertyName] as ZonesElement; }
            set { base[IgnoreZonesPropertyName] = value; }
        }

        /// <summary>
        /// Comes from SectionInformation, so it is the name the section was declared with in the
        /// loaded configuration, not the DefaultSectionName constant.
        /// </summary>
        public string SectionName { get { return SectionInformation.Name; } }

        /// <summary>
        /// Copies a CloudGatewayService onto the section; null or any other type throws before a
        /// property changes.
        /// </summary>
        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            var svc = configurationObject as CloudGatewayService;
            if (svc == null)
            {
                throw new NullReferenceException("GatewayService");
            }

            Enabled = svc.Enabled;
            CustomerId = svc.CustomerId;
            InstanceId = svc.InstanceId;
            GetGatewayServiceUrl = svc.GetGatewayServiceUrl;
            PrivateKey = svc.PrivateKey;
            ServiceName = svc.ServiceName;
            EnableSessionReliability = svc.SessionReliability;
            // The model's SecureTicketAuthorityUrl and SecureTicketLifetime map onto the
            // sta-prefixed attributes.
            StaServiceUrl = svc.SecureTicketAuthorityUrl;
            StaTicketLifetime = svc.SecureTicketLifetime;

            // Assigning ZoneUids clears and refills each list, so zones absent from the model
            // disappear, and a null model list leaves that list empty.
            IgnoreZones.ZoneUids = svc.IgnoreZones;
            HandleZones.ZoneUids = svc.HandleZones;
            // An empty protocol from the model is written as null, matching the property's null
            // default; any other value, null included, is stored as given.
            GatewayDiscoveryProtocol = (svc.GatewayDiscoveryProtocol == string.Empty) ?
                                                    null :
                                                    svc.GatewayDiscoveryProtocol;
        }

        public IConfigObject Get()
        {
            // Each field is read from the section's current values, and ToArray copies the zone
            // uids, so later edits to the section do not change the arrays in the returned object.
            var svc = new CloudGatewayService
            {
                Enabled = Enabled,
                CustomerId = CustomerId,
                InstanceId = InstanceId,
                GetGatewayServiceUrl = GetGatewayServiceUrl,
                PrivateKey = PrivateKey,
                ServiceName = ServiceName,
                SessionReliability = EnableSessionReliability,
                SecureTicketAuthorityUrl = StaServiceUrl,
                SecureTicketLifetime = StaTicketLifetime,
                IgnoreZones = IgnoreZones.ZoneUids.ToArray(),
                HandleZones = HandleZones.ZoneUids.ToArray(),
                GatewayDiscoveryProtocol = GatewayDiscoveryProtocol
            };

            return svc;
        }
    }

    /// <summary>
    /// A single zone entry; its uid attribute is required and is the key inside ZonesElement.
    /// </summary>
    public class ZoneElement : ConfigurationElement
    {
        private const string ZoneUidAttribute = "uid";

        [ConfigurationProperty(ZoneUidAttribute, IsRequired = true, IsKey = true)]
        public string ZoneUid
        {
            get { return base[ZoneUidAttribute] as string; }
            set { this[ZoneUidAttribute] = value; }
        }
    }

    [ConfigurationCollection(typeof(ZoneElement), AddItemName = "zone")]
    public class ZonesElement : Obrotro.DeliveryServices.Configuration.Abstractions.ConfigurationElementCollection<string, ZoneElement>
    {
        public ZonesElement()
        {
        }

        /// <summary>
        /// Example: new ZonesElement("z1", "z2") goes through the ZoneUids setter and holds z1 then
        /// z2.
        /// </summary>
        public ZonesElement(params string[] zoneUids)
        {
            this.ZoneUids = zoneUids;
        }

        public System.Collections.Generic.IEnumerable<string> ZoneUids
        {
            get
            {
                // A lazy projection over the entries; GatewayServiceSection.Get turns it into an
                // array with ToArray.
                return this.Entries().Select(entry => entry.ZoneUid);
            }

            set
            {
                // Clear runs first, so assignment replaces the list; a null value only empties it.
                base.Clear();
                if (value != null)
                {
                    value.ForEach(
                        zone =>
                        {
                            var zoneElt = new ZoneElement();
                            zoneElt.ZoneUid = zone;
                            this.Add(zoneElt);
                        });
                }
            }
        }
    }
}
