namespace Obrotro.DeliveryServices.ServiceMonitor.Configuration
{
    using System.Configuration;
    using Obrotro.DeliveryServices.Configuration.Helpers;

    /// <summary>
    /// Represents a Service Element in app.config
    /// </summary>
    public class ServiceElement : ConfigurationElement
    {
        /// <summary>
        /// The Service name attribute name.
        /// </summary>
        public const string ServiceNameAttributeName = "name";

        /// <summary>
        /// Gets or sets name of the service.
        /// </summary>
        [ConfigurationProperty(ServiceElement.ServiceNameAttributeName, IsRequired = true, IsKey = true, DefaultValue = "_")]
        [PathNameProperty]
        public string Name
        {
            get
            {
                // Reads the "name" attribute. When the file gives no name, the declared default
                // "_" comes back, so this getter never returns null.
                return (string)this[ServiceElement.ServiceNameAttributeName];
            }

            set
            {
                // Name is marked as the element's key, so it identifies this service among the
                // other service entries.
                this[ServiceElement.ServiceNameAttributeName] = value;
            }
        }
    }
}
