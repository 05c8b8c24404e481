/*
 * Stores discovery settings as attributes of a .NET configuration section: a service record XML
 * string and the store and authentication endpoints. Set and Get convert them to and from the
 * DiscoveryService model, so a Set followed by a Get rebuilds an equivalent object.
 */
using System;
using System.Configuration;
using System.Xml;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFrontConfiguration.Interfaces;
using DiscoveryService = Obrotro.StoreFront.Model.Store.DiscoveryService;

namespace Obrotro.DeliveryServices.ServiceRecords.Configuration
{
    public class DiscoverySection : ConfigurationSection, IConfigManagementSection
    {
        private const string ServiceRecordAttributeName = "serviceRecord";
        private const string StoreEndpointAttributeName = "storeendpoint";
        private const string AuthEndpointAttributeName = "authendpoint";

        /// <summary>
        /// Each attribute is required and has an empty default; the getter reads the section's
        /// value store by attribute name.
        /// </summary>
        [ConfigurationProperty(ServiceRecordAttributeName, IsRequired = true, DefaultValue = "")]
        public string ServiceRecord
        {
            get
            {
                return this[ServiceRecordAttributeName] as string;
            }
            set
            {
                this[ServiceRecordAttributeName] = value;
            }
        }

        [ConfigurationProperty(StoreEndpointAttributeName, IsRequired = true, DefaultValue = "")]
        public string StoreEndpoint
        {
            get
            {
                return this[StoreEndpointAttributeName] as string;
            }
            set
            {
                this[StoreEndpointAttributeName] = value;
            }
        }

        [ConfigurationProperty(AuthEndpointAttributeName, IsRequired = true, DefaultValue = "")]
        public string AuthEndpoint
        {
            get
            {
                return this[AuthEndpointAttributeName] as string;
            }
            set
            {
                this[AuthEndpointAttributeName] = value;
            }
        }

        /// <summary>
        /// Copies the model into the three attributes. A null argument throws
        /// ArgumentNullException, and an object of any other type throws NullReferenceException.
        /// The service record is stored as the XmlDocument's InnerXml, so its markup becomes one
        /// attribute string.
        /// </summary>
        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            var discoveryService = configurationObject as DiscoveryService;

            if (discoveryService == null)
            {
                throw new NullReferenceException("DiscoveryService");
            }

            AuthEndpoint = discoveryService.AuthenticationEndpoint;
            StoreEndpoint = discoveryService.StoreEndpoint;
            ServiceRecord = discoveryService.ServiceRecord.InnerXml;
        }

        /// <summary>
        /// Builds a new model from the current attributes, always with a fresh XmlDocument.
        /// </summary>
        public IConfigObject Get()
        {
            var discoveryService = new Obrotro.StoreFront.Model.Store.DiscoveryService
            {
                AuthenticationEndpoint = AuthEndpoint,
                StoreEndpoint = StoreEndpoint,
                ServiceRecord = new XmlDocument()
            };

            // LoadXml throws on an empty string, so an empty record leaves a document with no
            // root; malformed text still throws XmlException.
            if (!string.IsNullOrEmpty(ServiceRecord))
            {
                discoveryService.ServiceRecord.LoadXml(ServiceRecord);
            }

            return discoveryService;
        }

        public string SectionName { get { return SectionInformation.Name; } }
    }
}
