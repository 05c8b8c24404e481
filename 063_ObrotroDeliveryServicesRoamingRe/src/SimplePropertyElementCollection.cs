/*
 * Stores a list of name/value property elements and converts it to and from the Properties model,
 * which enumerates as string key/value pairs.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.StoreFront.Model.Roaming;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    [ConfigurationCollection(typeof (SimplePropertyElement), AddItemName = PropertyElementName)]
    [OrderedCollection]
    public class SimplePropertyElementCollection : ConfigurationElementCollection<string, SimplePropertyElement>, IConfigManagement
    {
        private const string PropertyElementName = "property";

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
                throw new ArgumentNullException("configurationObject");
            var props = configurationObject as StoreFront.Model.Roaming.Properties;
            if (props == null)
                throw new NullReferenceException("Properties");

            //remove all before adding
            Clear();

            // Each pair becomes one SimplePropertyElement with the key as Name and the value as
            // Value, so a Properties holding width=10 yields a property element named width with
            // value 10.
            foreach (KeyValuePair<string, string> pair in props)
            {
                Add(new SimplePropertyElement {Name = pair.Key, Value = pair.Value});
            }
        }

        public IConfigObject Get()
        {
            var props = new StoreFront.Model.Roaming.Properties();
            // Rebuilds the model in the order the entries are returned, adding each name with its
            // value.
            Entries().ToList().ForEach(ent => props.Add(ent.Name, ent.Value));
            return props;
        }
    }
}
