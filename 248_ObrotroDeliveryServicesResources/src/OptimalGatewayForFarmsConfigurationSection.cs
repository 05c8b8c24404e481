/*
 * Wraps the list of optimal-gateway-for-farms entries as a configuration section and passes Set
 * and Get on to that collection, which converts each entry.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Configuration
{
    using System;
    using System.Configuration;
    using Obrotro.StoreFront.Model.Store;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    public class OptimalGatewayForFarmsConfigurationSection : ConfigurationSection, IConfigManagementSection
    {
        internal const string OptimalGatewayForFarmsName = "optimalGatewayForFarms";

        /// <summary>
        /// The empty property name together with IsDefaultCollection places the collection's
        /// optimalGatewayForFarms items directly inside the section element, with no wrapping
        /// element.
        /// </summary>
        [ConfigurationProperty("", IsRequired = true, IsDefaultCollection = true)]
        public OptimalGatewayForFarmsElementCollection OptimalGatewayForFarmsCollection
        {
            get { return this[string.Empty] as OptimalGatewayForFarmsElementCollection; }
            set { this[""] = value; }
        }

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            OptimalGatewaysForFarms obj = configurationObject as OptimalGatewaysForFarms;

            if (obj == null)
            {
                throw new NullReferenceException("OptimalGatewaysForFarms");
            }

            // The collection's Set clears it and rebuilds every entry from the model list.
            OptimalGatewayForFarmsCollection.Set(obj);
        }

        public IConfigObject Get()
        {
            // Returns the OptimalGatewaysForFarms built by the collection.
            return OptimalGatewayForFarmsCollection.Get();
        }
        public string SectionName { get { return base.SectionInformation.Name; } }
    }
}
