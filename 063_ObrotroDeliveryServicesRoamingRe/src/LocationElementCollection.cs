namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    using System.Configuration;
    using Obrotro.DeliveryServices.Configuration.Abstractions;
    using Obrotro.DeliveryServices.Configuration.Helpers;

    /// <summary>
    /// A list of Locations, that are available for an Account.
    /// </summary>
    [ConfigurationCollection(typeof(LocationElement), AddItemName = LocationElementName)]
    [OrderedCollection]
    public class LocationElementCollection : ConfigurationElementCollection<string, LocationElement>
    {
        /// <summary>
        /// Name of configuration element
        /// </summary>
        private const string LocationElementName = "location";
    }
}
