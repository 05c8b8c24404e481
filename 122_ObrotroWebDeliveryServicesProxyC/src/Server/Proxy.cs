/*
 * Carries three required proxy settings between the configuration file and the Proxy model: an
 * enabled flag, a process name and an integer port. Set copies a model's values into the element
 * after checking its type. Get returns a new model holding the element's current values.
 */
using System;
using System.Configuration;
using Obrotro.StoreFront.Model.ReceiverForWeb;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Server
{
    public class Proxy : ConfigurationElement, IConfigManagement
    {
        private const string EnabledAttribute = "enabled";
        private const string ProcessNameAttribute = "processName";
        private const string PortAttribute = "port";

        [ConfigurationProperty(EnabledAttribute, IsRequired = true, IsKey = false)]
        public bool Enabled
        {
            get { return (bool)this[EnabledAttribute]; }
            set { this[EnabledAttribute] = value; }
        }
        [ConfigurationProperty(ProcessNameAttribute, IsRequired = true, IsKey = false)]
        public string ProcessName
        {
            get { return (string)this[ProcessNameAttribute]; }
            set { this[ProcessNameAttribute] = value; }
        }
        /// <summary>
        /// The value is read back through an int cast, so the configuration system must have stored
        /// an int; the attribute declares no default and no validator.
        /// </summary>
        [ConfigurationProperty(PortAttribute, IsRequired = true, IsKey = false)]
        public int Port
        {
            get { return (int)this[PortAttribute]; }
            set { this[PortAttribute] = value; }
        }

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null) throw new ArgumentNullException("configurationObject");
            // Names the model type in full because this class shares its name; a model of any
            // other type ends in a NullReferenceException.
            var proxy = configurationObject as Obrotro.StoreFront.Model.ReceiverForWeb.Proxy;
            if (proxy == null) throw new NullReferenceException("Proxy");
            this.Enabled = proxy.Enabled;
            this.ProcessName = proxy.ProcessName;
            this.Port = proxy.Port;
        }

        public IConfigObject Get()
        {
            return new Obrotro.StoreFront.Model.ReceiverForWeb.Proxy
                {
                    Enabled = this.Enabled,
                    Port = this.Port,
                    ProcessName = this.ProcessName
                };
        }
    }
}
