// Part of the service host's API assembly (absent from the repository), written from its callers.
namespace Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model
{
    using System.Configuration;
    using Obrotro.DeliveryServices.Configuration.Abstractions;
    using Obrotro.DeliveryServices.Wcf.Configuration;

    /// <summary>
    /// The host's service list:
    /// &lt;hostedServices minimumThreadPoolThreads="n"&gt;&lt;services&gt;&lt;add name="" enabled="" order=""&gt;&lt;endpoint .../&gt;&lt;/add&gt;&lt;/services&gt;&lt;/hostedServices&gt;
    /// </summary>
    public class ServiceControlsConfigSection : ConfigurationSection
    {
        private const string MinimumThreadPoolThreadsPropertyName = "minimumThreadPoolThreads";

        /// <summary>
        /// 0 (the default) sets no minimum.
        /// </summary>
        [ConfigurationProperty(MinimumThreadPoolThreadsPropertyName, DefaultValue = 0)]
        public int MinimumThreadPoolThreads
        {
            get { return (int)this[MinimumThreadPoolThreadsPropertyName]; }
        }

        [ConfigurationProperty("services")]
        public ServiceControlElementCollection ServiceControls
        {
            get { return (ServiceControlElementCollection)this["services"]; }
        }
    }

    public class ServiceControlElementCollection : ConfigurationElementCollection<string, ServiceControlElement>
    {
    }

    public class ServiceControlElement : ConfigurationElement
    {
        [ConfigurationProperty("name", IsKey = true, IsRequired = true)]
        public string Name
        {
            get { return (string)this["name"]; }
        }

        [ConfigurationProperty("enabled", DefaultValue = true)]
        public bool Enabled
        {
            get { return (bool)this["enabled"]; }
        }

        [ConfigurationProperty("order", DefaultValue = 0)]
        public int Order
        {
            get { return (int)this["order"]; }
        }

        [ConfigurationProperty("endpoint", IsRequired = true)]
        public EndpointElement EndpointSettings
        {
            get { return (EndpointElement)this["endpoint"]; }
        }
    }
}
