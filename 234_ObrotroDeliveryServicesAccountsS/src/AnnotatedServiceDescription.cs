/*
 * Pairs a service record resolved from configuration with the metadata that annotates it for one
 * account.
 */
using Obrotro.DeliveryServices.ServiceRecords.Configuration.DTO.Discovery;

namespace Obrotro.DeliveryServices.AccountsService
{
    public class AnnotatedServiceDescription
    {
        public serviceListType ServiceRecord { get; set; }

        public Metadata Metadata { get; set; }
    }
}
