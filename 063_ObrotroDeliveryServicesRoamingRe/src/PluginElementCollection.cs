/*
 * Converts between the "plugin" entries in configuration and the Plugins model, which holds plugin
 * names as strings. Set clears the collection and adds one PluginElement per name. Get builds a
 * new Plugins from each entry's Name in Entries order, so only the names survive the round trip.
 */
namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    using System;
    using System.Configuration;
    using System.Linq;
    using Obrotro.DeliveryServices.Configuration.Abstractions;
    using StoreFront.Model.Roaming;
    using StoreFrontConfiguration.Interfaces;
    using Obrotro.DeliveryServices.Configuration.Helpers;

    [ConfigurationCollection(typeof(PluginElement), AddItemName = PluginElementName)]
    [OrderedCollection]
    public class PluginElementCollection : ConfigurationElementCollection<string, PluginElement>, IConfigManagement
    {
        /// <summary>
        /// Name of configuration element
        /// </summary>
        private const string PluginElementName = "plugin";

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            var plugins = configurationObject as Plugins;

            if (plugins == null)
            {
                throw new NullReferenceException("Plugins");
            }

            this.Clear();

            foreach (var plugin in plugins)
            {
                // Each name becomes a fresh element with only Name set; for a Plugins holding "a"
                // then "b", the collection ends with two elements named "a" then "b".
                this.Add(new PluginElement() { Name = plugin });
            }
        }

        public IConfigObject Get()
        {
            var plugins = new Plugins();
            this.Entries().ToList().ForEach(ent => plugins.Add(ent.Name));

            return plugins;
        }
    }
}
