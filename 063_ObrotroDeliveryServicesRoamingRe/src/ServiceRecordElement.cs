/*
 * Represents one service record as scalar attributes (service reference, name, description, id,
 * type, address) plus nested gateway references, optimal gateway references and beacons. Set fills
 * the element from a ServiceRecord model and hands each nested part to that element's own Set. Get
 * builds a new ServiceRecord keyed by ServiceRef and asks each nested element for its model
 * object. The two ServiceType enums are translated by member name through Enum.Parse, so both must
 * declare the same names.
 */
namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    using System;
    using System.Configuration;
    using System.Linq;
    using StoreFront.Model.Roaming;
    using StoreFrontConfiguration.Interfaces;
    using Obrotro.DeliveryServices.Configuration.Helpers;

    public class ServiceRecordElement : ConfigurationElement, IConfigManagement
    {
        private const string ServiceIDAttributeName = "srID";
        private const string ServiceRefAttributeName = "serviceRef";
        private const string ServiceNameAttributeName = "srName";
        private const string ServiceDescriptionAttributeName = "srDescription";
        private const string ServiceTypeAttributeName = "srType";
        private const string ServiceAddressAttributeName = "srAddress";
        private const string GatewaysAttributeName = "gateways";
        private const string OptimalGatewaysAttributeName = "optimalGateways";
        private const string BeaconsAttributeName = "beacons";

        /// <summary>
        /// ServiceRef is marked as this element's key attribute, and Get passes it to the
        /// ServiceRecord constructor.
        /// </summary>
        [ConfigurationProperty(ServiceRefAttributeName, IsRequired = true, IsKey = true, DefaultValue = "_")]
        [PathNameProperty]
        public string ServiceRef
        {
            get { return base[ServiceRefAttributeName] as string; }
            set { base[ServiceRefAttributeName] = value; }
        }

        /// <summary>
        /// The name of this service record
        /// </summary>
        [ConfigurationProperty(ServiceNameAttributeName, IsRequired = true, DefaultValue = "_")]
        [PathNameProperty]
        public string Name
        {
            get { return base[ServiceNameAttributeName] as string; }
            set { base[ServiceNameAttributeName] = value; }
        }

        /// <summary>
        /// Description and Address are optional and default to empty strings.
        /// </summary>
        [ConfigurationProperty(ServiceDescriptionAttributeName, IsRequired = false, DefaultValue = "")]
        public string Description
        {
            get { return base[ServiceDescriptionAttributeName] as string; }
            set { base[ServiceDescriptionAttributeName] = value; }
        }

        /// <summary>
        /// The identifier of this service record
        /// </summary>
        [ConfigurationProperty(ServiceIDAttributeName, IsRequired = true, DefaultValue = "1")]
        [PathNameProperty]
        public string ID
        {
            get { return base[ServiceIDAttributeName] as string; }
            set { base[ServiceIDAttributeName] = value; }
        }

        /// <summary>
        /// The type of this service record
        /// </summary>
        [ConfigurationProperty(ServiceTypeAttributeName, IsRequired = true, DefaultValue = "Store")]
        [EnumValidator(typeof(ServiceType))]
        public ServiceType ServiceType 
        {
            // The stored value is this namespace's ServiceType; EnumValidator limits it to members
            // of that enum, and it defaults to Store.
            get { return (ServiceType) base[ServiceTypeAttributeName]; }
            set { base[ServiceTypeAttributeName] = value; }
        }

        [ConfigurationProperty(ServiceAddressAttributeName, IsRequired = false, DefaultValue = "")]
        public string Address
        {
            get { return base[ServiceAddressAttributeName] as string; }
            set { base[ServiceAddressAttributeName] = value; }
        }


        /// <summary>
        /// The gateway references of this service record
        /// </summary>
        [ConfigurationProperty(GatewaysAttributeName, IsDefaultCollection = false, IsRequired = true)]
        public GatewayRefElementCollection GatewayRefs
        {
            get { return base[GatewaysAttributeName] as GatewayRefElementCollection; }
            set { base[GatewaysAttributeName] = value; }
        }

        [ConfigurationProperty(OptimalGatewaysAttributeName, IsDefaultCollection = false, IsRequired = false)]
        public OptimalGatewayRefElementCollection OptimalGatewayRefs
        {
            get { return base[OptimalGatewaysAttributeName] as OptimalGatewayRefElementCollection; }
            set { base[OptimalGatewaysAttributeName] = value; }
        }

        /// <summary>
        /// The beacons of this service record
        /// </summary>
        [ConfigurationProperty(BeaconsAttributeName, IsDefaultCollection = false, IsRequired = true)]
        public BeaconsElement Beacons
        {
            get { return base[BeaconsAttributeName] as BeaconsElement; }
            set { base[BeaconsAttributeName] = value; }
        }

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            var serviceProperties = configurationObject as ServiceRecord;

            if (serviceProperties == null)
            {
                throw new NullReferenceException("ServiceRecord");
            }

            this.Name = serviceProperties.Name;
            this.Address = serviceProperties.Address;
            this.Description = serviceProperties.Description;
            this.ID = serviceProperties.Id;
            this.ServiceRef = serviceProperties.ServiceRef;
            // The model's Type is turned into its name and parsed into this namespace's enum. For
            // example, a model value named Store becomes ServiceType.Store, while a name this enum
            // lacks makes Enum.Parse throw ArgumentException.
            this.ServiceType = (ServiceType)Enum.Parse(typeof(ServiceType), serviceProperties.Type.ToString());
            // Beacons and gateway references are always replaced from the model, whereas optimal
            // gateways are kept only when the model has at least one.
            Beacons.Set(serviceProperties.Beacons);
            GatewayRefs.Set(serviceProperties.Gateways);
            // Any() throws ArgumentNullException if OptimalGateways is null. An empty list sets
            // the property to null instead of writing an empty collection.
            if (serviceProperties.OptimalGateways.Any())
            {
                OptimalGatewayRefs.Set(serviceProperties.OptimalGateways);
            }
            else
            {
                OptimalGatewayRefs = null;
            }
        }

        public IConfigObject Get()
        {
            // Type is converted the opposite way from Set, parsing this element's ServiceType name
            // into the model's enum. Nested objects come from each child element's Get and are
            // cast to the model types expected here, so a Get that returns a different type throws
            // InvalidCastException.
            var serviceProperties = new ServiceRecord(this.ServiceRef)
            {
                Address = this.Address,
                Type = (StoreFront.Model.Roaming.ServiceType ) Enum.Parse(typeof(StoreFront.Model.Roaming.ServiceType), this.ServiceType.ToString()),
                Id = this.ID,
                Name = this.Name,
                Description = this.Description,
                Beacons = (StoreFront.Model.Roaming.ServiceBeacons) Beacons.Get(),
                Gateways = (ServiceRecordGateways) GatewayRefs.Get(),
                OptimalGateways = (ServiceRecordOptimalGateways)OptimalGatewayRefs.Get()
            };

            return serviceProperties;
        }
    }
}
