/*
 * Maps subscription properties to and from a key/values record that Newtonsoft.Json serializes
 * under the names "key" and "values". The single-item converters copy Key and Values across. The
 * list overloads apply the same conversion to each element in order. Equals compares two records
 * by key and ordered values.
 */
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.DeliveryServices.DazzleResources.SubscriptionDocDb
{
    public class PropertyEntry
    {
        [JsonProperty("key")]
        public string Key { get; set; }

        [JsonProperty("values")]
        public List<string> Values { get; set; }

        public static PropertyEntry ToDataObject(SubscriptionProperty subscriptionProperty)
        {
            var propertyEntry = new PropertyEntry()
            {
                Key = subscriptionProperty.Key,
                Values = subscriptionProperty.Values
            };

            return propertyEntry;
        }

        public static List<PropertyEntry> ToDataObject(SubscriptionProperties subscriptionPropertyList)
        {
            var result = new List<PropertyEntry>();
            // The source wrapper's Properties collection is walked in order, so the output list
            // keeps the same sequence.
            foreach (var subscriptionProperty in subscriptionPropertyList.Properties)
            {
                result.Add(ToDataObject(subscriptionProperty));
            }

            return result;
        }

        public static SubscriptionProperties FromDataObject(List<PropertyEntry> propertyEntryList)
        {
            var result = new SubscriptionProperties();
            // Entries are added in list order, with no check for repeated keys in this method.
            foreach (var subscriptionProperty in propertyEntryList)
            {
                result.Properties.Add(FromDataObject(subscriptionProperty));
            }

            return result;
        }

        public static SubscriptionProperty FromDataObject(PropertyEntry propertyEntry)
        {
            var subscriptionPropertyList = new SubscriptionProperty()
            {
                Key = propertyEntry.Key,
                Values = propertyEntry.Values
            };

            return subscriptionPropertyList;
        }

        /// <summary>
        /// Equal only when the keys match and the values match element by element in the same
        /// order, so values ["a","b"] and ["b","a"] differ. This overload takes a PropertyEntry and
        /// does not override object.Equals.
        /// </summary>
        public bool Equals(PropertyEntry o)
        {
            return this.Key == o.Key && this.Values.SequenceEqual(o.Values);
        }
    }
}
