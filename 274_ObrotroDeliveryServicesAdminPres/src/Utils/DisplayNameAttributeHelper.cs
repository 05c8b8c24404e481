/*
 * Reads an object's public properties by reflection and returns those that carry a display name,
 * in display order. GetDisplayProperties collects each match into one of two buckets. Properties
 * whose attribute is the localized variant are keyed by their DisplayOrder. All others keep
 * reflection order. The keyed ones come first, then the rest.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using Obrotro.DeliveryServices.Admin.Presentation.Attributes;

namespace Obrotro.DeliveryServices.Admin.Presentation.Utils
{
    static class DisplayNameAttributeHelper
    {
        public static List<DisplayProperty> GetDisplayProperties(object item)
        {
            var displayProperties = new List<DisplayProperty>();
            // Keyed by display order so that enumeration yields ascending order; a second property
            // with the same order value makes Add throw ArgumentException.
            var sortedProperties = new SortedDictionary<int, DisplayProperty>();
            PropertyInfo[] itemProperties = item.GetType().GetProperties();

            // Iterate through each item looking for the Display Name Attribute
            foreach (PropertyInfo info in itemProperties)
            {
                // Passing true also returns attributes inherited from base declarations of the
                // property.
                object[] atts = info.GetCustomAttributes(true);
                foreach (object att in atts)
                {
                    if (att is DisplayNameAttribute)
                    {
                        string displayName = ((DisplayNameAttribute)att).DisplayName;
                        int displayOrder = GetDisplayOrder((DisplayNameAttribute)att);

                        if (displayOrder == -1)
                        {
                            // Does not have an ordering attribute so just add it to the list.
                            displayProperties.Add(new DisplayProperty(info, displayName));
                        }
                        else
                        {
                            // We have order it so we need to add it to a sorted list and we need to add the names first.
                            sortedProperties.Add(displayOrder, new DisplayProperty(info, displayName));
                        }
                    }
                }
            }

            var orderedDisplayProperties = new List<DisplayProperty>();
            // Ordered properties go first; for example, orders 2 and 0 plus one unordered property
            // give [order 0, order 2, unordered].
            orderedDisplayProperties.AddRange(sortedProperties.Values);
            orderedDisplayProperties.AddRange(displayProperties);
            return orderedDisplayProperties;
        }

        /// <summary>
        /// Returns -1 for a plain DisplayNameAttribute, which the caller treats as "no order". A
        /// localized attribute whose DisplayOrder is itself -1 is therefore also treated as
        /// unordered.
        /// </summary>
        private static int GetDisplayOrder(DisplayNameAttribute attribute)
        {
            if (attribute is LocalizedDisplayNameAttribute)
            {
                return ((LocalizedDisplayNameAttribute)attribute).DisplayOrder;
            }
            return -1;
        }
    }

    class DisplayProperty
    {
        public DisplayProperty(PropertyInfo propertyInfo, string displayName)
        {
            this.PropertyInfo = propertyInfo;
            this.DisplayName = displayName;
        }

        public PropertyInfo PropertyInfo { get; private set; }
        public string DisplayName { get; private set; }
    }
}
