/*
 * Account settings exposed as a data contract; this part holds the constructor defaults and the
 * members marked for serialization.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.DTO
{
    [DataContract]
    [Localizable(false)]
    public partial class AccountDto
    {
        public AccountDto()
        {
            // A new account starts with no remote access, no updater and preview mode off.
            RemoteAccessType = RemoteAccessTypeDto.None;
            UpdaterType = UpdaterTypeDto.None;
            ReceiverPreviewMode = false;
            // Unlike the other flag, this one defaults to true.
            PublishedResourcesFromGatewayOnly = true;
            // Empty collections rather than null, so a fresh instance can be enumerated without
            // null checks.
            Urls = new string[0];
            ProtocolsForRemoteDesktop = new List<string>();
        }

        [DataMember]
        public bool ReceiverPreviewMode { get; set; }

        [DataMember]
        public bool PublishedResourcesFromGatewayOnly { get; set; }

        [DataMember]
        public string[] Urls { get; set; }

        [DataMember]
        public string ServiceRef { get; set; }

        [DataMember]
        public RemoteAccessTypeDto RemoteAccessType { get; set; }

        [DataMember]
        public UpdaterTypeDto UpdaterType { get; set; }

        [DataMember]
        public string ServerUrl { get; set; }

        [DataMember]
        public List<string> ProtocolsForRemoteDesktop { get; set; }
    }
}
