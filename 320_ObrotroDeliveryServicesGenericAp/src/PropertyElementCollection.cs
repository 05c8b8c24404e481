/*
 * Holds property elements keyed by their key attribute and flattens them into a dictionary of
 * string lists for the source element's Get.
 */
using System.Collections.Generic;
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.GenericApplications.Configuration
{
    /// <summary>
    /// Collection of property elements keyed by their property key.
    /// </summary>
    [ConfigurationCollection(typeof(PropertyElement), AddItemName = PropertyElementName)]
    public class PropertyElementCollection : ConfigurationElementCollection<string, PropertyElement>
    {
        private const string PropertyElementName = "property";

        public Dictionary<string, List<string>> ToDictionary()
        {
            var dictionary = new Dictionary<string, List<string>>();
            foreach (var item in Entries())
            {
                // Each key gets a new list of its values. Dictionary.Add throws ArgumentException
                // if two entries share a key, and an empty collection yields an empty dictionary.
                dictionary.Add(item.Key, item.Values.ToList());
            }
            return dictionary;
        }
    }
}
