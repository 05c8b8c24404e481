namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    using System.Configuration;
    using Obrotro.DeliveryServices.Configuration.Abstractions;

    /// <summary>
    /// Collection of Ref config elements
    /// </summary>
    [ConfigurationCollection(typeof (RefElement))]
    public class RefElementCollection : ConfigurationElementCollection<string, RefElement>
    {

    }
}
