using System.Collections.Generic;

namespace Obrotro.DeliveryServices.AccountsService.Contract
{
    /// <summary>
    /// The roaming accounts document (application/vnd.obrotro.roamingaccounts+xml), written with the XmlSerializer.
    /// </summary>
    public class AccountRecordsDto
    {
        public List<AccountRecordDto> Accounts { get; set; }
    }

    /// <summary>
    /// One published account; Details is left out of a summary, ContentHash covers it either way.
    /// </summary>
    public class AccountRecordDto
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public bool Published { get; set; }

        public string ContentHash { get; set; }

        public AccountDetailsDto Details { get; set; }
    }

    public class AccountDetailsDto
    {
        public UpdaterTypeDto UpdaterType { get; set; }

        public List<AnnotatedServiceRecordDto> AnnotatedServiceRecords { get; set; }

        public ServiceMetadataDto Metadata { get; set; }
    }

    public enum UpdaterTypeDto
    {
        Published,

        Rollback,

        Ico
    }
}
