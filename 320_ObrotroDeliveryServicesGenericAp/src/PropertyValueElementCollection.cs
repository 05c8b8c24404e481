/*
 * An ordered list of value elements that serves for both keywords and property values and can be
 * read back as plain strings.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.GenericApplications.Configuration
{
    [ConfigurationCollection(typeof(PropertyValueElement))]
    [OrderedCollection]
    public class PropertyValueElementCollection : ConfigurationElementCollection<PropertyValueElement, PropertyValueElement>
    {
        /// <summary>
        /// The element itself serves as its key, since it has no separate key attribute.
        /// </summary>
        protected override PropertyValueElement GetElementKey(PropertyValueElement element)
        {
            return element;
        }

        public List<string> ToList()
        {
            // Returns the Value strings in the order Entries yields them.
            return Entries().Select(propertyValueElement => propertyValueElement.Value).ToList();
        }
    }
}
