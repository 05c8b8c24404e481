using System.Collections.Generic;
using Obrotro.DeliveryServices.ServiceRecords.Configuration.DTO.Discovery;

namespace Obrotro.DeliveryServices.AccountsService.Contract
{
    /// <summary>
    /// A service record of an account with the account's own metadata for it.
    /// </summary>
    public class AnnotatedServiceRecordDto
    {
        public serviceListType ServiceRecord { get; set; }

        public ServiceMetadataDto Metadata { get; set; }
    }

    public class ServiceMetadataDto
    {
        public List<string> Plugins { get; set; }

        public List<TrustSettingDto> TrustSettings { get; set; }

        public List<SimplePropertyDto> Properties { get; set; }
    }

    public class TrustSettingDto
    {
        public string Name { get; set; }

        public TrustValueDto Value { get; set; }
    }

    public enum TrustValueDto
    {
        Untrusted,

        Trusted,

        Prompt
    }

    public class SimplePropertyDto
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }
}
