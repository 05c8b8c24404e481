/*
 * Declares the configuration section that holds the localisation resource sets as one required
 * default collection, so the entries can sit directly inside the section element.
 */
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.Localisation
{
    public class LocalisationConfigSection : ConfigurationSection
    {
        private const string ResourceSetsElementName = "resourceSets";

        /// <summary>
        /// The collection of resource sets
        /// </summary>
        [ConfigurationProperty(ResourceSetsElementName, IsDefaultCollection = true, IsRequired = true)]
        public LocalisedResxConfigCollection ResxConfigCollection
        {
            // The same constant names the property, so the attribute and this lookup always agree;
            // "as" yields null if the stored value has another type.
            get { return this[ResourceSetsElementName] as LocalisedResxConfigCollection; }
        }
    }
}
