/*
 * Keyed collection of server address elements, each written as a location child element; it adds
 * no conversion methods of its own.
 */
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    [ConfigurationCollection(typeof (ServerAddressElement), AddItemName = LocationElementName)]
    [OrderedCollection]
    public class ServerAddressElementCollection : ConfigurationElementCollection<string,ServerAddressElement>
    {
        private const string LocationElementName = "location";
    }
}
