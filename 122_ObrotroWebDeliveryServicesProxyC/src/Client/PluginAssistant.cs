/*
 * Maps the pluginAssistant configuration element to the ReceiverForWeb PluginAssistant model.
 * Three booleans are stored as attributes, while Win32, MacOS, HTML5 and ProtocolHandler are
 * nested elements, each with its own Set and Get. Set copies the booleans and then hands each
 * nested model part to the matching child. Get asks every child for its model and casts each
 * result into the new PluginAssistant.
 */
using System;
using System.Configuration;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Client
{
    public class PluginAssistant : ConfigurationElement, IConfigManagement
    {
        private const string EnabledAttribute = "enabled";
        private const string UpgradeAtLoginAttribute = "upgradeAtLogin";
        private const string ShowAfterLoginAttribute = "showAfterLogin";
        private const string Win32Attribute = "win32";
        private const string MacOSAttribute = "macOS";
        private const string HTML5Attribute = "html5";
        private const string ProtocolHandlerAttribute = "protocolHandler";


        /// <summary>
        /// Required, yet given a default of true; UpgradeAtLogin and ShowAfterLogin are likewise
        /// required with a default of false.
        /// </summary>
        [ConfigurationProperty(EnabledAttribute, IsRequired = true, IsKey = false, DefaultValue = true)]
        public bool Enabled
        {
            get { return (bool)this[EnabledAttribute]; }
            set { this[EnabledAttribute] = value; }
        }

        [ConfigurationProperty(UpgradeAtLoginAttribute, IsRequired = true, IsKey = false, DefaultValue = false)]
        public bool UpgradeAtLogin
        {
            get { return (bool)this[UpgradeAtLoginAttribute]; }
            set { this[UpgradeAtLoginAttribute] = value; }
        }

        [ConfigurationProperty(ShowAfterLoginAttribute, IsRequired = true, IsKey = false, DefaultValue = false)]
        public bool ShowAfterLogin
        {
            get { return (bool)this[ShowAfterLoginAttribute]; }
            set { this[ShowAfterLoginAttribute] = value; }
        }

        /// <summary>
        /// Set below changes the nested elements by calling their own Set on whatever object these
        /// getters return, rather than assigning new children.
        /// </summary>
        [ConfigurationProperty(Win32Attribute, IsRequired = true, IsKey = false)]
        public Win32 Win32
        {
            get { return (Win32)this[Win32Attribute]; }
            set { this[Win32Attribute] = value; }
        }

        [ConfigurationProperty(MacOSAttribute, IsRequired = true, IsKey = false)]
        public MacOS MacOS
        {
            get { return (MacOS)this[MacOSAttribute]; }
            set { this[MacOSAttribute] = value; }
        }

        [ConfigurationProperty(HTML5Attribute, IsRequired = true, IsKey = false)]
        public HTML5 HTML5
        {
            get { return (HTML5)this[HTML5Attribute]; }
            set { this[HTML5Attribute] = value; }
        }

        [ConfigurationProperty(ProtocolHandlerAttribute, IsRequired = true, IsKey = false)]
        public ProtocolHandler ProtocolHandler
        {
            get { return (ProtocolHandler)this[ProtocolHandlerAttribute]; }
            set { this[ProtocolHandlerAttribute] = value; }
        }




        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            // Any other type makes the cast yield null and raises a NullReferenceException naming
            // pluginAssist.
            var pluginAssist = configurationObject as Obrotro.StoreFront.Model.ReceiverForWeb.PluginAssistant;
            if (pluginAssist == null)
            {
                throw new NullReferenceException("pluginAssist");
            }


            // The booleans are assigned first, so if a later child Set throws, for example because
            // pluginAssist.Win32 is null, the booleans stay changed.
            this.Enabled = pluginAssist.Enabled;
            this.UpgradeAtLogin = pluginAssist.UpgradeAtLogin;
            this.ShowAfterLogin = pluginAssist.ShowAfterLogin;
            this.Win32.Set(pluginAssist.Win32);
            this.MacOS.Set(pluginAssist.MacOS);
            // The model property is Html5, while the configuration child is HTML5.
            this.HTML5.Set(pluginAssist.Html5);
            this.ProtocolHandler.Set(pluginAssist.ProtocolHandler);
        }


        public IConfigObject Get()
        {
            // Each child's Get returns IConfigObject, so each result is cast to its model type; a
            // child that returns another type throws InvalidCastException here.
            var pluginAssist = new Obrotro.StoreFront.Model.ReceiverForWeb.PluginAssistant
                {
                    Enabled = this.Enabled,
                    UpgradeAtLogin = this.UpgradeAtLogin,
                    ShowAfterLogin = this.ShowAfterLogin,
                    Html5 = (Obrotro.StoreFront.Model.ReceiverForWeb.Html5)this.HTML5.Get(),
                    ProtocolHandler = (Obrotro.StoreFront.Model.ReceiverForWeb.ProtocolHandler)this.ProtocolHandler.Get(),
                    Win32 = (Obrotro.StoreFront.Model.ReceiverForWeb.Win32)this.Win32.Get(),
                    MacOS = (Obrotro.StoreFront.Model.ReceiverForWeb.MacOS)this.MacOS.Get()
                };
            return pluginAssist;
        }

    }
}
