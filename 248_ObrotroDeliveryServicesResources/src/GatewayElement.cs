namespace Obrotro.DeliveryServices.ResourcesCommon.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Linq;
    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.StoreFront.Model.Roaming;
    using Obrotro.StoreFront.Model.Store;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    /// <summary>
    /// The gateway of an optimal gateway mapping. The name "_" marks the farms and zones that never
    /// launch through a gateway.
    /// </summary>
    public class GatewayElement : ConfigurationElement, IConfigManagement
    {
        private const string NameAttribute = "name";
        private const string KeyAttribute = "key";
        private const string AddressAttribute = "address";
        private const string UseTwoTicketsAttribute = "useTwoTickets";
        private const string EnableSessionReliabilityAttribute = "enableSessionReliability";
        private const string StasUseLoadBalancingAttribute = "stasUseLoadBalancing";
        private const string StasBypassDurationAttribute = "stasBypassDuration";
        private const string HostnamesElementName = "hostnames";
        private const string StaUrlsElementName = "staUrls";
        private const string NetScalerTrustCertificatesElementName = "netScalerTrustCertificates";

        [ConfigurationProperty(NameAttribute, IsKey = true, IsRequired = true, DefaultValue = "_")]
        [PathNameProperty]
        public string Name
        {
            get { return (string)this[NameAttribute]; }
            set { this[NameAttribute] = value; }
        }

        /// <summary>
        /// The model's key (the roaming gateway id) when it differs from the name; empty means the name.
        /// </summary>
        [ConfigurationProperty(KeyAttribute, IsRequired = false, DefaultValue = "")]
        public string Key
        {
            get { return (string)this[KeyAttribute]; }
            set { this[KeyAttribute] = value; }
        }

        [ConfigurationProperty(AddressAttribute, IsRequired = false, DefaultValue = "")]
        public string Address
        {
            get { return (string)this[AddressAttribute]; }
            set { this[AddressAttribute] = value; }
        }

        [ConfigurationProperty(UseTwoTicketsAttribute, IsRequired = false, DefaultValue = false)]
        public bool UseTwoTickets
        {
            get { return (bool)this[UseTwoTicketsAttribute]; }
            set { this[UseTwoTicketsAttribute] = value; }
        }

        [ConfigurationProperty(EnableSessionReliabilityAttribute, IsRequired = false, DefaultValue = false)]
        public bool EnableSessionReliability
        {
            get { return (bool)this[EnableSessionReliabilityAttribute]; }
            set { this[EnableSessionReliabilityAttribute] = value; }
        }

        [ConfigurationProperty(StasUseLoadBalancingAttribute, IsRequired = false, DefaultValue = false)]
        public bool StasUseLoadBalancing
        {
            get { return (bool)this[StasUseLoadBalancingAttribute]; }
            set { this[StasUseLoadBalancingAttribute] = value; }
        }

        [ConfigurationProperty(StasBypassDurationAttribute, IsRequired = false, DefaultValue = "01:00:00")]
        public TimeSpan StasBypassDuration
        {
            get { return (TimeSpan)this[StasBypassDurationAttribute]; }
            set { this[StasBypassDurationAttribute] = value; }
        }

        [ConfigurationProperty(HostnamesElementName, IsRequired = false)]
        public HostnameElementCollection Hostnames
        {
            get { return this[HostnamesElementName] as HostnameElementCollection; }
            set { this[HostnamesElementName] = value; }
        }

        [ConfigurationProperty(StaUrlsElementName, IsRequired = false)]
        public StaUrlElementCollection StaUrls
        {
            get { return this[StaUrlsElementName] as StaUrlElementCollection; }
            set { this[StaUrlsElementName] = value; }
        }

        [ConfigurationProperty(NetScalerTrustCertificatesElementName, IsRequired = false)]
        public Obrotro.DeliveryServices.Security.Certificates.Configuration.CertificateCollection NetScalerTrustCertificates
        {
            get { return (Obrotro.DeliveryServices.Security.Certificates.Configuration.CertificateCollection)this[NetScalerTrustCertificatesElementName]; }
        }

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            StoreGateway obj = configurationObject as StoreGateway;

            if (obj == null)
            {
                throw new NullReferenceException("StoreGateway");
            }
            Name = obj.Name;
            Key = obj.Key == obj.Name ? string.Empty : obj.Key;
            Address = obj.Address;
            UseTwoTickets = obj.RequestTicketTwoSTAs;
            EnableSessionReliability = obj.SessionReliability;
            StasUseLoadBalancing = obj.StasUseLoadBalancing;
            StasBypassDuration = obj.StasBypassDuration;
            Hostnames.Clear();
            obj.Hostnames.ForEach(host => Hostnames.Add(new HostnameElement { Hostname = host }));
            StaUrls.Clear();
            obj.SecureTicketAuthorityUrls.ForEach(sta => StaUrls.Add(new StaUrlElement
            {
                StaUrl = sta.StaUrl,
                StaValidationEnabledBool = sta.StaValidationEnabled,
                StaValidationSecret = sta.StaValidationSecret
            }));
        }

        /// <summary>
        /// Returns an OptimalGatewayForFarms, with no farms or zones yet.
        /// </summary>
        public IConfigObject Get()
        {
            var gateway = new OptimalGatewayForFarms(string.IsNullOrEmpty(Key) ? Name : Key)
            {
                Name = Name,
                Address = Address,
                RequestTicketTwoSTAs = UseTwoTickets,
                SessionReliability = EnableSessionReliability,
                StasUseLoadBalancing = StasUseLoadBalancing,
                StasBypassDuration = StasBypassDuration
            };
            gateway.Hostnames.AddRange(Hostnames.Values);
            gateway.SecureTicketAuthorityUrls.AddRange(StaUrls.Instances.Select(
                sta => new SecureTicketAuthorityUrl(sta.StaUrl, sta.StaValidationEnabledBool, sta.StaValidationSecret)));
            return gateway;
        }
    }

    public class HostnameElement : ConfigurationElement
    {
        private const string HostnameAttribute = "name";

        [ConfigurationProperty(HostnameAttribute, IsKey = true, IsRequired = true)]
        public string Hostname
        {
            get { return (string)this[HostnameAttribute]; }
            set { this[HostnameAttribute] = value; }
        }
    }

    /// <summary>
    /// The gateway's host names (host or host:port), in order, stored as "hostname" children.
    /// </summary>
    [ConfigurationCollection(typeof(HostnameElement), AddItemName = "hostname")]
    [OrderedCollection]
    public class HostnameElementCollection : Obrotro.DeliveryServices.Configuration.Abstractions.ConfigurationElementCollection<string, HostnameElement>
    {
        public List<string> Values
        {
            get { return this.Entries().Select(entry => entry.Hostname).ToList(); }
        }
    }

    public class StaUrlElement : ConfigurationElement
    {
        private const string StaUrlAttribute = "url";
        private const string StaValidationEnabledAttribute = "staValidationEnabled";
        private const string StaValidationSecretAttribute = "staValidationSecret";

        [ConfigurationProperty(StaUrlAttribute, IsKey = true, IsRequired = true)]
        public string StaUrl
        {
            get { return (string)this[StaUrlAttribute]; }
            set { this[StaUrlAttribute] = value; }
        }

        [ConfigurationProperty(StaValidationEnabledAttribute, IsRequired = false, DefaultValue = false)]
        public bool StaValidationEnabledBool
        {
            get { return (bool)this[StaValidationEnabledAttribute]; }
            set { this[StaValidationEnabledAttribute] = value; }
        }

        [ConfigurationProperty(StaValidationSecretAttribute, IsRequired = false, DefaultValue = "")]
        public string StaValidationSecret
        {
            get { return (string)this[StaValidationSecretAttribute]; }
            set { this[StaValidationSecretAttribute] = value; }
        }
    }

    /// <summary>
    /// The gateway's ticket authority URLs, in order, stored as "staUrl" children.
    /// </summary>
    [ConfigurationCollection(typeof(StaUrlElement), AddItemName = "staUrl")]
    [OrderedCollection]
    public class StaUrlElementCollection : Obrotro.DeliveryServices.Configuration.Abstractions.ConfigurationElementCollection<string, StaUrlElement>
    {
        public IEnumerable<StaUrlElement> Instances
        {
            get { return this.Entries(); }
        }
    }
}
