/*
 * Holds a CAS configuration section of six optional string attributes and converts it to and from
 * a CasConfiguration model. Set takes a CasConfiguration and writes each of its six values into
 * the matching attribute. Get reads those attributes back into a newly built CasConfiguration, so
 * the two calls mirror each other over the same field list. SectionName reports the section's own
 * name from the configuration system, which is separate from the Name attribute.
 */
namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    using System;
    using System.Configuration;

    using Obrotro.StoreFront.Model.Roaming;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    public class CasConfigurationSection : ConfigurationSection, IConfigManagementSection, IConfigManagement
    {
        /// <summary>
        /// These names are both the attribute names in the section markup and the keys into the
        /// base indexer. Adding a field means adding a constant, a property, and a line in both Set
        /// and Get.
        /// </summary>
        private const string CustomerIdAttributeName = "customerId";
        private const string EnablementServiceAttributeName = "enablementService";
        private const string CwsServiceKeyAttributeName = "cwsServiceKey";
        private const string EnablementServiceStatusAttributeName = "enablementServiceStatus";
        private const string InstanceIdAttributeName = "instanceId";
        private const string NameAttributeName = "name";

        /// <summary>
        /// None of the six attributes is required, so a section may omit any of them without a load
        /// error.
        /// </summary>
        [ConfigurationProperty(CustomerIdAttributeName, IsRequired = false)]
        public string CustomerId
        {
            get { return (string)this[CustomerIdAttributeName]; }
            set { this[CustomerIdAttributeName] = value; }
        }

        [ConfigurationProperty(EnablementServiceAttributeName, IsRequired = false)]
        public string EnablementService
        {
            get { return (string)this[EnablementServiceAttributeName]; }
            set { this[EnablementServiceAttributeName] = value; }
        }

        [ConfigurationProperty(CwsServiceKeyAttributeName, IsRequired = false)]
        public string CwsServiceKey
        {
            get { return (string)this[CwsServiceKeyAttributeName]; }
            set { this[CwsServiceKeyAttributeName] = value; }
        }

        [ConfigurationProperty(EnablementServiceStatusAttributeName, IsRequired = false)]
        public string EnablementServiceStatus
        {
            get { return (string)this[EnablementServiceStatusAttributeName]; }
            set { this[EnablementServiceStatusAttributeName] = value; }
        }

        [ConfigurationProperty(InstanceIdAttributeName, IsRequired = false)]
        public string InstanceId
        {
            get { return (string)this[InstanceIdAttributeName]; }
            set { this[InstanceIdAttributeName] = value; }
        }

        [ConfigurationProperty(NameAttributeName, IsRequired = false)]
        public string Name
        {
            get { return (string)this[NameAttributeName]; }
            set { this[NameAttributeName] = value; }
        }

        /// <summary>
        /// Copies all six values from a CasConfiguration. A null input throws
        /// ArgumentNullException, and any other IConfigObject type throws NullReferenceException
        /// with the message CasConfiguration.
        /// </summary>
        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            var configuration = configurationObject as CasConfiguration;
            if (configuration == null)
            {
                throw new NullReferenceException("CasConfiguration");
            }

            CustomerId = configuration.CustomerId;
            CwsServiceKey = configuration.CwsServiceKey;
            EnablementService = configuration.EnablementService;
            EnablementServiceStatus = configuration.EnablementServiceStatus;
            InstanceId = configuration.InstanceId;
            Name = configuration.Name;
        }

        /// <summary>
        /// Builds a new CasConfiguration from the current attribute values on each call. Its field
        /// list must stay in step with Set so that a Set followed by a Get returns the same six
        /// values.
        /// </summary>
        public IConfigObject Get()
        {
            var configuration = new CasConfiguration
                                    {
                                        CustomerId = CustomerId,
                                        CwsServiceKey = CwsServiceKey,
                                        EnablementService = EnablementService,
                                        EnablementServiceStatus = EnablementServiceStatus,
                                        InstanceId = InstanceId,
                                        Name = Name
                                    };

            return configuration;
        }

        /// <summary>
        /// Comes from the base class's SectionInformation, so it gives the name the section is
        /// declared under, not the value of the Name attribute above.
        /// </summary>
        public string SectionName
        {
            get { return SectionInformation.Name; }
        }
    }
}
