/*
 * Stores the content strings of a featured app group as a config collection and converts them to
 * and from the FeaturedAppGroupContent model. Set enumerates that model as strings, and Get fills
 * a new one with Add.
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
    public class BundleContent : ConfigurationElement, IConfigObject
    {
        private const string ContentAttribute = "content";

        /// <summary>
        /// Content is both required and the element's key attribute.
        /// </summary>
        [ConfigurationProperty(ContentAttribute, IsRequired = true, IsKey = true)]
        public string Content
        {
            get { return this[ContentAttribute] as string; }
            set { this[ContentAttribute] = value; }
        }
    }

    [ConfigurationCollection(typeof(BundleContent))]
    public class BundleContentsCollections : ConfigurationElementCollection<string, BundleContent>, IConfigManagement
    {
        public List<string> ToList()
        {
            return this.Cast<BundleContent>().Select(element => element.Content).ToList();
        }

        /// <summary>
        /// Throws on null or on an object that is not a FeaturedAppGroupContent. Otherwise it
        /// clears the collection and adds one BundleContent per string, in the order the model
        /// enumerates them.
        /// </summary>
        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }
            var bundleConfigs = configurationObject as FeaturedAppGroupContent;
            if (bundleConfigs == null)
            {
                throw new System.NullReferenceException("FeaturedAppGroupContent");
            }
            this.Clear();
            foreach (var bundle in bundleConfigs)
            {
                Add(new BundleContent
                {
                    Content = bundle
                });
            }
        }

        /// <summary>
        /// Returns a new FeaturedAppGroupContent holding each element's Content in collection
        /// order; BundleElement.Get casts the result back to that type.
        /// </summary>
        public IConfigObject Get()
        {
            var bundleContent = new FeaturedAppGroupContent();
            this.Entries().ForEach(ent =>
            {
                bundleContent.Add(ent.Content);
            });
            return bundleContent;
        }
    }
}
