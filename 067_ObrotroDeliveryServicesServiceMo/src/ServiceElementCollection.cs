namespace Obrotro.DeliveryServices.ServiceMonitor.Configuration
{
    using System.Configuration;

    using Obrotro.DeliveryServices.Configuration.Abstractions;

    /// <summary>
    /// The Monitor service element collection.
    /// </summary>
    [ConfigurationCollection(typeof(ServiceElement), AddItemName = "service")]
    public class ServiceElementCollection : ConfigurationElementCollection<string, ServiceElement>
    {
        /// <summary>
        /// Gets service with the key.
        /// </summary>
        /// <param name="key">
        /// The key.
        /// </param>
        /// <returns>
        /// Returns a <see cref="ServiceElement"/> instance with this key.
        /// </returns>
        public new ServiceElement this[string key]
        {
            get
            {
                // BaseGet returns null when no service has this key, so callers must check for a
                // missing service before using the result.
                return (ServiceElement)base.BaseGet(key);
            }
        }
    }
}
