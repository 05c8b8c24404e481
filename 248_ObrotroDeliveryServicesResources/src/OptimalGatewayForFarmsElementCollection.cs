/*
 * Holds the optimal-gateway-for-farms entries, keyed by the name of each entry's gateway, and
 * converts the whole list to and from the store model OptimalGatewaysForFarms.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Configuration
{
    using System.Configuration;
    using Obrotro.StoreFrontConfiguration.Interfaces;
    using System;
    using Obrotro.StoreFront.Model.Store;
    using Obrotro.DeliveryServices.CoreUtilities;
    using System.Linq;

    /// <summary>
    /// Provides a collection containing items extracted from .config
    /// </summary>
    [ConfigurationCollection(typeof(OptimalGatewayForFarmsElement), AddItemName = "optimalGatewayForFarms")]
    public class OptimalGatewayForFarmsElementCollection : Obrotro.DeliveryServices.Configuration.Abstractions.ConfigurationElementCollection<string, OptimalGatewayForFarmsElement>, IConfigManagement
    {
        /// <summary>
        /// Keys each entry by its gateway's name, or by null when the entry has no gateway element.
        /// </summary>
        protected override string GetElementKey(OptimalGatewayForFarmsElement element)
        {
            return element.OptimalGateway == null ? null : element.OptimalGateway.Name;
        }

        /// <summary>
        /// Replaces the contents: the collection is cleared, then each model item becomes an
        /// element and is added in the model's order. If one item's Set throws, the items added
        /// before it stay in the collection.
        /// </summary>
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

            this.Clear();
            this.Clear();
            foreach (var g in obj)
            {
                OptimalGatewayForFarmsElement t = new OptimalGatewayForFarmsElement();
                // Set runs before Add, so the gateway name that serves as the key is in place when
                // the element is added.
                t.Set(g);
                this.Add(t);
            }
        }

        public IConfigObject Get()
        {
            var list = new OptimalGatewaysForFarms();
            // The entries are listed first, then each is converted by its own Get and cast back to
            // the model type.
            list.AddRange(this.Entries().ToList().Select(entGw => (OptimalGatewayForFarms)entGw.Get()));
            return list;
        }
    }
}
