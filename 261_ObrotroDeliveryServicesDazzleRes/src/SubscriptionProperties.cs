/*
 * Holds a subscription's named properties as a list of SubscriptionProperty whose keys the
 * Properties setter checks for duplicates. Every constructor assigns through that setter: from
 * another instance as a deep copy, from a sequence, or from a dictionary. The AddProperty
 * overloads first remove any entry with the same key, so adding replaces instead of duplicating,
 * and ToDictionary flattens the list into key-to-values form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces
{
    public class SubscriptionProperties
    {
        /// <summary>
        /// Backing list, assigned only through the Properties setter; the getter hands out this
        /// same list, so changes made through it skip the setter's duplicate check.
        /// </summary>
        private List<SubscriptionProperty> properties;
        public SubscriptionProperties()
        {
            this.Properties = new List<SubscriptionProperty>();
        }

        public SubscriptionProperties(SubscriptionProperties original)
        {
            if (original == null) throw new ArgumentNullException("original");
            // Deep copy: each SubscriptionProperty and its value list are cloned, so the two
            // instances can change independently.
            this.Properties = CloneProperties(original);
        }

        public SubscriptionProperties(IEnumerable<SubscriptionProperty> properties)
        {
            if (properties == null) throw new ArgumentNullException("properties");
            // ToList makes a new list, but the SubscriptionProperty objects are shared with the
            // caller.
            this.Properties = properties.ToList();
        }

        public SubscriptionProperties(Dictionary<string, List<string>> properties)
        {
            if (properties == null) throw new ArgumentNullException("properties");
            // Dictionary keys are already unique, but the value lists are shared rather than
            // copied; a null list or an empty key throws from the SubscriptionProperty setters.
            this.Properties = properties.Select(property => new SubscriptionProperty
            {
                Key = property.Key,
                Values = property.Value,
            }).ToList();
        }

        [XmlElement("property")]
        public List<SubscriptionProperty> Properties
        {
            get
            {
                return this.properties;
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // If Duplicates reports any keys, the setter throws ArgumentException naming them,
                // and the current list stays as it was.
                string[] duplicateSubscriptionProperties = value.Select(v => v.Key).Duplicates().ToArray();
                if (duplicateSubscriptionProperties.Length != 0)
                {
                    string names = duplicateSubscriptionProperties.ToArrayString(",");
                    throw new ArgumentException(names, "value");
                }
                this.properties = value;
            }
        }

        public List<string> GetValue(string propertyName)
        {
            var prop = this.GetProperty(propertyName);
            return prop == null ? null : prop.Values;
        }

        public bool HasProperty(string propertyName)
        {
            return this.GetProperty(propertyName) != null;
        }

        public SubscriptionProperty GetProperty(string propertyName)
        {
            // Matches keys with case-sensitive ordinal string.Equals and returns the first match;
            // an absent or null name yields null.
            return this.properties != null
                ? this.properties.FirstOrDefault(p => p.Key.Equals(propertyName))
                : null;
        }

        public void AddProperty(string name, string value)
        {
            if (name == null) { throw new ArgumentNullException("name"); }
            if (value == null) { throw new ArgumentNullException("value"); }
            // A null value throws here, before it would be wrapped in a one-item list.
            this.AddProperty(name, new List<string> { value });
        }

        public void AddProperty(string name, List<string> values)
        {
            if (name == null) { throw new ArgumentNullException("name"); }
            // The old entry is removed first, so when CollectionUtils.IsNullOrEmpty is true for
            // values the call only deletes the property: AddProperty("k", new List<string>())
            // leaves no "k".
            this.RemoveProperty(name);
            if (!CollectionUtils.IsNullOrEmpty(values))
            {
                this.properties.Add(new SubscriptionProperty { Key = name, Values = values });
            }
        }

        /// <summary>
        /// Adds the specified property, replacing any existing property with the same key
        /// </summary>
        /// <param name="property">The property.</param>
        public void AddProperty(SubscriptionProperty property)
        {
            if (property == null) { throw new ArgumentNullException("property"); }
            // A property whose Key was never set has a null key, so RemoveProperty throws
            // ArgumentNullException before anything is added.
            this.RemoveProperty(property.Key);
            this.properties.Add(property);
        }

        /// <summary>
        /// Adds a collection of <see cref="SubscriptionProperty"/>. Any existing properties will be replaced by new values.
        /// </summary>
        /// <param name="newProperties"><see cref="IEnumerable{SubscriptionProperty}"/> that contains new set of properties to be added.</param>
        public void AddProperties(IEnumerable<SubscriptionProperty> newProperties)
        {
            if (newProperties == null)
            {
                throw new ArgumentNullException("newProperties");
            }

            // We basically remove existing keys to overwrite.
            foreach (var property in newProperties)
            {
                // Entries are applied in order, so when the input repeats a key the last one wins.
                this.AddProperty(property);
            }
        }

        public void RemoveProperty(string key)
        {
            if (key == null) { throw new ArgumentNullException("key"); }
            // Uses the same ordinal comparison as GetProperty, so lookup and removal agree on
            // which keys match.
            this.properties.RemoveAll(prop => prop.Key.Equals(key, StringComparison.Ordinal));
        }

        public Dictionary<string, List<string>> ToDictionary()
        {
            var dictionary = new Dictionary<string, List<string>>();
            // A repeated key overwrites the earlier entry instead of throwing, and null Values
            // become empty lists; other value lists are returned as the same objects, so editing
            // them changes this instance.
            foreach (var subscriptionProperty in this.Properties ?? new List<SubscriptionProperty>())
            {
                if (dictionary.ContainsKey(subscriptionProperty.Key))
                {
                    dictionary[subscriptionProperty.Key] = subscriptionProperty.Values ?? new List<string>();
                }
                else
                {
                    dictionary.Add(subscriptionProperty.Key, subscriptionProperty.Values ?? new List<string>());
                }
            }
            return dictionary;
        }

        private static List<SubscriptionProperty> CloneProperties(SubscriptionProperties original)
        {
            // The cast is needed because ICloneable.Clone returns object; each clone gets its own
            // value list.
            return original.properties != null
                ? original.properties.Select(property => (SubscriptionProperty)property.Clone()).ToList()
                : null;
        }
    }
}
