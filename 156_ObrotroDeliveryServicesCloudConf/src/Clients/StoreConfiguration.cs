/*
 * Pairs a desired store model with an actual store model so both travel together as one object.
 */
using Obrotro.DeliveryServices.Cloud.ConfigurationSync.Service.Models;

namespace Obrotro.DeliveryServices.Cloud.ConfigurationSync.Service.Clients
{
    public class StoreConfiguration
    {
        public DesiredStore DesiredStore{ get; set; }
        public ActualStore ActualStore { get; set; }
    }
}
