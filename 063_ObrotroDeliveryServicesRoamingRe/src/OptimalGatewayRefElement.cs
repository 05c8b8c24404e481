/*
 * Wraps one optimal gateway reference. Set copies the Reference of a ServiceRecordOptimalGateway
 * into the inherited RefId, and Get builds a new ServiceRecordOptimalGateway from RefId.
 */
namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    using System;
    using Obrotro.StoreFront.Model.Roaming;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    public class OptimalGatewayRefElement : RefElement, IConfigManagement
    {
        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            // Any other non-null type raises NullReferenceException rather than
            // InvalidCastException.
            var recordOptimalGateway = configurationObject as ServiceRecordOptimalGateway;
            if (recordOptimalGateway == null)
            {
                throw new NullReferenceException("ServiceRecordOptimalGateway");
            }

            RefId = recordOptimalGateway.Reference;
        }

        public IConfigObject Get()
        {
            return new ServiceRecordOptimalGateway(RefId);
        }
    }
}
