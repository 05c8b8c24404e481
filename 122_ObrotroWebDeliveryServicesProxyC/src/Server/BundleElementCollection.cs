/*
 * Collection of bundle elements, written as "bundle" items, that converts the whole
 * FeaturedAppGroups model in one step by passing each group to BundleElement.Set and
 * BundleElement.Get.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.StoreFront.Model.ReceiverForWeb;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Server
{
    [ConfigurationCollection(typeof(BundleElement), AddItemName = "bundle")]
    public class BundleElementCollection : ConfigurationElementCollection<string, BundleElement>, IConfigManagement
    {
        /// <summary>
        /// Returns the elements themselves, not copies, so changes to them alter this collection;
        /// CheckConfigurationConsistency reads the bundles through this method.
        /// </summary>
        public List<BundleElement> ToList()
        {
            return this.Cast<BundleElement>().Select(element => element).ToList();
        }

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }
            var bundleConfigs = configurationObject as FeaturedAppGroups;
            if (bundleConfigs == null)
            {
                throw new System.NullReferenceException("FeaturedAppGroups");
            }
            // Clearing first makes Set a full replacement; each group gets a fresh BundleElement
            // whose Id comes from its title.
            this.Clear();
            foreach (var bundle in bundleConfigs)
            {
                var modelBundle = new BundleElement();
                modelBundle.Set(bundle);
                this.Add(modelBundle);
            }
        }

        public IConfigObject Get()
        {
            var bundles = new FeaturedAppGroups();
            // Each element rebuilds its own FeaturedAppGroup, and the groups are added in
            // collection order.
            this.Entries().ForEach(ent =>
                {
                    bundles.Add(ent.Get() as FeaturedAppGroup);
                });
            return bundles;
        }
    }
}
