/*
 * Holds the section's service URL elements in order. ToArray reads each element's ServiceUrl in
 * enumeration order into a string array, which CloudServiceAuthorizationSection.Get turns into the
 * settings' URL list.
 */
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.Cloud.Authorization.Configuration
{
    [ConfigurationCollection(typeof(ServiceUrlElement))]
    [OrderedCollectionAttribute]
    public class ServiceUrlCollection : ConfigurationElementCollection<string, ServiceUrlElement>, IDictionaryArrayProvider
    {
        public string[] ToArray()
        {
            return
                this.Cast<ServiceUrlElement>().Select(serviceUrlElement => serviceUrlElement.ServiceUrl).ToArray();
        }
    }
}
