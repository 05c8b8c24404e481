/*
 * Represents a subscription record as stored in DocumentDB and converts it to and from the
 * SubscriptionInfo model. The single-item converters return null for null input. The list
 * converters map each element in order, so a null element becomes a null entry. ToDataObject
 * stores an empty property list when the source has none, while FromDataObject rebuilds properties
 * on a fresh SubscriptionProperties through its AddProperty. Equals compares property lists
 * position by position, then status, resource id and subscription id; AddProperty replaces any
 * entry that has the same key.
 */
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.DeliveryServices.DazzleResources.SubscriptionDocDb
{
    public class SubEntry
    {
        /// <summary>
        /// The account Id
        /// </summary>
        [JsonProperty("subscriptionId")]
        public string SubscriptionId { get; set; }

        /// <summary>
        /// The resource Id registered for the account
        /// </summary>
        [JsonProperty("resourceId")]
        public string ResourceId { get; set; }

        /// <summary>
        /// The States like "Suspended"
        /// </summary>
        [JsonProperty("status")]
        public string Status { get; set; }

        /// <summary>
        /// Customized strings
        /// </summary>
        [JsonProperty("properties")]
        public List<PropertyEntry> Properties { get; set; }

        public static SubEntry ToDataObject(SubscriptionInfo sub)
        {
            if (sub == null)
            {
                return null;
            }

            var subEntry = new SubEntry()
            {
                ResourceId = sub.ResourceId,
                Status = sub.Status,
                SubscriptionId = sub.SubscriptionId,
                Properties = sub.Properties?.Properties.Select(PropertyEntry.ToDataObject).ToList() ?? new List<PropertyEntry>(),
            };

            return subEntry;
        }

        public static List<SubEntry> ToDataObject(List<SubscriptionInfo> subs)
        {
            // An empty input gives a new empty list, the same result the loop would produce.
            if (subs.Count == 0)
            {
                return new List<SubEntry>();
            }

            var result = new List<SubEntry>();
            foreach (var sub in subs)
            {
                result.Add(ToDataObject(sub));
            }

            return result;
        }

        public static List<SubscriptionInfo> FromDataObject(List<SubEntry> subs)
        {
            // Mirrors the empty-list shortcut in ToDataObject, and likewise returns a new list
            // rather than the input.
            if (subs.Count == 0)
            {
                return new List<SubscriptionInfo>();
            }

            var result = new List<SubscriptionInfo>();
            foreach (var sub in subs)
            {
                result.Add(FromDataObject(sub));
            }

            return result;
        }

        public static SubscriptionInfo FromDataObject(SubEntry sub)
        {
            if (sub == null)
            {
                return null;
            }

            var subInfo = new SubscriptionInfo()
            {
                ResourceId = sub.ResourceId,
                Status = sub.Status,
                SubscriptionId = sub.SubscriptionId,
                Properties = new SubscriptionProperties()
            };
            // Properties are added in stored order through the model's AddProperty, starting from
            // the empty SubscriptionProperties created above.
            foreach (var property in sub.Properties)
            {
                subInfo.Properties.AddProperty(property.Key, property.Values);
            }

            return subInfo;
        }

        public bool Equals(SubEntry o)
        {
            // When both lists are present, the counts must match and the entries must match at the
            // same index, so the same properties in a different order compare unequal.
            if (this.Properties != null && o.Properties != null) 
            {
                if (this.Properties.Count != o.Properties.Count)
                {
                    return false;
                }
                for (int i = 0; i < this.Properties.Count; i++)
                {
                    if (!this.Properties[i].Equals(o.Properties[i]))
                    {
                        return false;
                    }
                }
            }
            else if ((this.Properties != null && o.Properties == null)
                              || (this.Properties == null && o.Properties != null))
            {
                return false;
            }

            // The string == operator compares by ordinal value, so the ids and status are
            // case-sensitive.
            return this.Status == o.Status &&
                   this.ResourceId == o.ResourceId &&
                   this.SubscriptionId == o.SubscriptionId;
        }

        /// <summary>
        /// An entry with key "x" first removes every existing "x" entry and then is appended at the
        /// end. Properties must already be non-null.
        /// </summary>
        public void AddProperty(PropertyEntry property)
        {
            if (property == null)
            {
                throw new ArgumentNullException(nameof(property));
            }

            this.RemoveProperty(property.Key);
            this.Properties.Add(property);
        }
        private void RemoveProperty(string key)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }

            // Matching is exact and case-sensitive, so "Color" does not remove "color". Every
            // entry with a matching key is removed, not just the first.
            this.Properties.RemoveAll(prop => prop.Key.Equals(key, StringComparison.Ordinal));
        }
    }
}
