/*
 * Builds a DiscoveryConfiguration from a configuration section. It reads the section at the
 * configured path or the default path, parses the section's optional service-record XML into a
 * service list, and combines that list with the store and auth endpoints into a Discovery. When an
 * ICloudCustomer is registered, the store endpoint and each service address are moved onto that
 * customer's storefront domain. Each service's SRID is then recomputed from its new address.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.ServiceRecords.Configuration;
using Obrotro.DeliveryServices.ServiceRecords.Configuration.DTO.Discovery;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.StoreServiceRecord.Web
{
    /// <summary>
    /// Parses the DiscoverySection present in the configuration file and loads <see cref="DiscoveryConfiguration"/> object.
    /// </summary>
    public class DiscoveryConfigurationParser
    {
        private const string DefaultDiscoverySectionPath = "obrotro.deliveryservices/discovery";

        /// <summary>
        /// Gets or sets the path of Discovery Section in the configuration file.
        /// </summary>
        public string DiscoverySectionPath { get; set; }

        /// <summary>
        /// Parses the DiscoverySection present in the configuration file and loads <see cref="DiscoveryConfiguration"/> object.
        /// </summary>
        /// <returns>Parsed Discovery Configuration</returns>
        public DiscoveryConfiguration Create()
        {
            var discoveryConfiguration = new DiscoveryConfiguration();
            // Only a null path falls back to the default; an empty string is passed through as it
            // is.
            var discoverySection = GetConfigurationSection<DiscoverySection>(DiscoverySectionPath ?? DefaultDiscoverySectionPath);

            // A missing section, or one of another type, leaves Discovery null, and the controller
            // then returns 404.
            if (discoverySection != null)
            {
                var services = new List<serviceListType>();
                var serviceRecordString = discoverySection.ServiceRecord;

                // An empty service record gives an empty Services array rather than an error.
                if (!string.IsNullOrEmpty(serviceRecordString))
                {
                    services.Add(XmlParser<serviceListType>.Parse(serviceRecordString));
                }

                // Without a registered customer, the configured endpoints and service records are
                // used unchanged.
                var customerConfig = ServiceLocation.GetInstanceOrDefault<ICloudCustomer>();
                var endpoint = discoverySection.StoreEndpoint;
                string authServiceEndpoint;

                if (customerConfig != null)
                {
                    var endpointUri = new Uri(discoverySection.StoreEndpoint);
                    endpoint = endpointUri.Scheme + Uri.SchemeDelimiter + customerConfig.StoreFrontDomain + endpointUri.AbsolutePath;

                    foreach (var service in services)
                    {
                        var serviceUri = new Uri(service.Address.Value);
                        service.Address.Value = serviceUri.Scheme + Uri.SchemeDelimiter + customerConfig.StoreFrontDomain + serviceUri.AbsolutePath;
                        // The hash is taken over the lowercased, rewritten address, so the SRID
                        // follows the new host.
                        service.SRID = CRC32Calculator.GetCRC32Hash(service.Address.Value.ToLower());
                    }
                }

                // The customer's auth endpoint is resolved for the given path; otherwise the
                // section's value is used.
                authServiceEndpoint = customerConfig != null ? customerConfig.GetAuthServiceEndpoint("/endpoints/v1") : discoverySection.AuthEndpoint;

                var discovery = new Discovery()
                {
                    Endpoint = endpoint,
                    AuthEndpoint = authServiceEndpoint,
                    Services = new servicesType()
                    {
                        Service = services.ToArray(),
                    }
                };

                discoveryConfiguration.Discovery = discovery;
            }

            return discoveryConfiguration;
        }

        /// <summary>
        /// Loads the given configuration section.
        /// </summary>
        /// <typeparam name="T">Type of ConfiguraionSection</typeparam>
        /// <param name="sectionName">Name of ConfiguraionSection</param>
        /// <returns>Configuration Section</returns>
        private static T GetConfigurationSection<T>(string sectionName) where T : class
        {
            var section = ConfigurationUtil.GetSection(sectionName);
            // The as-cast yields null instead of throwing when the section has another type.
            return section as T;
        }
    }
}
