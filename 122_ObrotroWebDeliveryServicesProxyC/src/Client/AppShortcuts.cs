/*
 * Maps the app-shortcuts settings between a configuration-file element with two required boolean
 * attributes and the AppShortcutsClient model object. Set copies the model's values into the
 * element, and Get builds a new model from the element, so the settings can pass both ways through
 * the IConfigManagement interface.
 */
using System;
using System.Configuration;
using Obrotro.StoreFront.Model.ReceiverForWeb;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Client
{
    public class AppShortcuts : ConfigurationElement , IConfigManagement 
    {
        private const string EnabledAttribute = "enabled";
        private const string AllowSessionReconnectAttribute = "allowSessionReconnect";

        /// <summary>
        /// The attribute is required and has no default, so it must be present in the loaded
        /// configuration; the indexer holds the value as a boxed bool that the getter unboxes.
        /// </summary>
        [ConfigurationProperty(EnabledAttribute, IsRequired = true, IsKey = false)]
        public bool Enabled
        {
            get { return (bool)this[EnabledAttribute]; }
            set { this[EnabledAttribute] = value; }
        }

        [ConfigurationProperty(AllowSessionReconnectAttribute, IsRequired = true, IsKey = false)]
        public bool AllowSessionReconnect
        {
            get { return (bool)this[AllowSessionReconnectAttribute]; }
            set { this[AllowSessionReconnectAttribute] = value; }
        }

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null) throw new ArgumentNullException("configurationObject");
            // Any other IConfigObject type makes the as-cast yield null, and that is reported as a
            // NullReferenceException rather than as an invalid cast.
            var appShortcuts = configurationObject as AppShortcutsClient;
            if (appShortcuts == null) throw new NullReferenceException("AppShortcutsClient");
            this.Enabled = appShortcuts.Enabled;
            this.AllowSessionReconnect = appShortcuts.AllowSessionReconnect;
        }

        public IConfigObject Get()
        {
            AppShortcutsClient appSc = new AppShortcutsClient()
                {
                    AllowSessionReconnect = this.AllowSessionReconnect,
                    Enabled = this.Enabled
                };
            return appSc;
        }
    }
}
