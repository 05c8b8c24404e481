// The suite's cloud customer section (Obrotro.DeliveryServices.CloudServices.Configuration, held by no part):
// the settings 207's startup module reads, kept under a store's, web receiver's or roaming service's "cloudCustomer".
using System;
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.CloudServices.Configuration.Model;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.CloudServices.Configuration
{
    /// <summary>
    /// The cloud customer's configured settings; the customer client fills in the rest from the cloud.
    /// </summary>
    public class CloudCustomerSection : ConfigurationSection, IStoreSettingsSection, IAuthenticationSettingsSection,
        IWebReceiverSettingsSection, IRoamingSettingsSection
    {
        public const string DefaultSectionPath = "obrotro.deliveryservices/cloudCustomer";

        private static readonly string[] Names =
        {
            "customerId", "authDomain", "privateKey", "serviceName", "instanceId", "storeFrontDomain", "authServiceBaseUrl",
            "casServiceBaseUrl", "tokenServiceId", "storeNumber", "serviceTemplateUri", "shardId", "etag", "storeGuid"
        };

        private static readonly ConfigurationPropertyCollection SectionProperties = new ConfigurationPropertyCollection();

        static CloudCustomerSection()
        {
            foreach (var name in Names)
            {
                SectionProperties.Add(new ConfigurationProperty(name, typeof(string), string.Empty));
            }
        }

        /// <summary>
        /// Creates the settings from the section at <see cref="DefaultSectionPath"/>.
        /// </summary>
        public static CloudCustomerSettings CreateSettings()
        {
            return (CloudCustomerSettings)ConfigurationUtil.GetSectionOrFail<CloudCustomerSection>(DefaultSectionPath).Get();
        }

        protected override ConfigurationPropertyCollection Properties => SectionProperties;

        public string SectionName => SectionInformation.Name;

        public IConfigObject Get()
        {
            return new CloudCustomerSettings
            {
                ObrotroCloudCustomerId = Value("customerId"),
                AuthDomain = Value("authDomain"),
                PrivateKey = Value("privateKey"),
                ServiceName = Value("serviceName"),
                InstanceId = Value("instanceId"),
                StoreFrontDomain = Value("storeFrontDomain"),
                AuthServiceBaseUrl = Value("authServiceBaseUrl"),
                CasServiceBaseUrl = Value("casServiceBaseUrl"),
                TokenServiceId = Value("tokenServiceId"),
                StoreNumber = Value("storeNumber"),
                ServiceTemplateUri = Value("serviceTemplateUri"),
                ShardId = Value("shardId"),
                Etag = Value("etag"),
                StoreGuid = Value("storeGuid"),
            };
        }

        public void Set(IConfigObject configurationObject)
        {
            var customer = configurationObject as ICloudCustomer;
            if (customer == null)
            {
                throw new ArgumentException("A cloud customer is expected.", nameof(configurationObject));
            }

            this["customerId"] = customer.ObrotroCloudCustomerId;
            this["authDomain"] = customer.AuthDomain;
            this["privateKey"] = customer.PrivateKey;
            this["serviceName"] = customer.ServiceName;
            this["instanceId"] = customer.InstanceId;
            this["storeFrontDomain"] = customer.StoreFrontDomain;
            this["authServiceBaseUrl"] = customer.AuthServiceBaseUrl;
            this["casServiceBaseUrl"] = customer.CasServiceBaseUrl;
            this["tokenServiceId"] = customer.TokenServiceId;
            this["storeNumber"] = customer.StoreNumber;
            this["serviceTemplateUri"] = customer.ServiceTemplateUri;
            this["shardId"] = customer.ShardId;
            this["etag"] = customer.Etag;
            this["storeGuid"] = customer.StoreGuid;
        }

        private string Value(string name)
        {
            return (string)this[name];
        }
    }
}
