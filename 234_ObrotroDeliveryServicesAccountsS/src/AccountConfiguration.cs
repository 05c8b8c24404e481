/*
 * Holds one account as built by AccountsServiceConfigurationParser from a configuration account
 * element. It copies the scalar fields and carries the account's annotated services and metadata
 * already converted.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.ServiceRecords.Configuration.DTO.Discovery;

namespace Obrotro.DeliveryServices.AccountsService
{
    /// <summary>
    /// This class represents an account configuration.
    /// </summary>
    public class AccountConfiguration
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool Published { get; set; }
        public Obrotro.DeliveryServices.RoamingRecords.Configuration.UpdaterType UpdaterType { get; set; }
        public Obrotro.DeliveryServices.RoamingRecords.Configuration.RemoteAccessType RemoteAccessType { get; set; }
        /// <summary>
        /// The parser fills this with one entry per annotated service element.
        /// AccountsAnonymousAuthenticationAttribute treats a null list as an account with no
        /// anonymous services.
        /// </summary>
        public List<AnnotatedServiceDescription> AnnotatedServiceDescriptions { get; set; }
        public Metadata Metadata { get; set; }
    }
}
