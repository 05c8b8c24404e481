using System;
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.StoreFront.Model.ReceiverForWeb;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Client.Plugins
{
    /// <summary>
    /// The plugins element: one plugin element for each client plugin, keyed by its name. Set and
    /// Get convert between it and the model's ClientPlugins.
    /// </summary>
    [ConfigurationCollection(typeof(PluginElement), AddItemName = "plugin")]
    public class PluginsElementCollection : ConfigurationElementCollection<string, PluginElement>, IConfigManagement
    {
        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }
            var plugins = configurationObject as ClientPlugins;
            if (plugins == null)
            {
                throw new NullReferenceException("ClientPlugins");
            }
            this.Clear();
            foreach (var plugin in plugins)
            {
                var element = new PluginElement();
                element.Set(plugin);
                this.Add(element);
            }
        }

        public IConfigObject Get()
        {
            var plugins = new ClientPlugins();
            foreach (var element in this.Entries())
            {
                plugins.Add((ClientPlugin)element.Get());
            }
            return plugins;
        }
    }
}
