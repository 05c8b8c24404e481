/*
 * A keyed, ordered collection of Sta location elements, each written as a location item, with no
 * conversion members of its own.
 */
namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    using Obrotro.DeliveryServices.Configuration.Abstractions;
    using Obrotro.DeliveryServices.Configuration.Helpers;

    [System.Configuration.ConfigurationCollection(typeof(StaLocationElement), AddItemName = "location")]
    [OrderedCollection]
    public class StaLocationElementCollection : ConfigurationElementCollection<string, StaLocationElement>
    {
        private const string LocationElementName = "location";
    }
}
