using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace Obrotro.DeliveryServices.PeerResolutionService.Registration.Data.Replication.Contract
{
    /// <summary>
    /// The replication service the servers of a group call on each other to copy mesh registrations.
    /// </summary>
    [ServiceContract]
    public interface IRegistrationReplication
    {
        [OperationContract]
        void Store(RegistrationEntry registrationEntry);

        [OperationContract]
        void Delete(string meshId, Guid registrationId);

        [OperationContract]
        void Refresh(string meshId, Guid registrationId, DateTime expires);

        [OperationContract]
        void Update(RegistrationEntry registrationEntry);

        [OperationContract]
        IList<KeyInfo> RequestKeyInfo();

        [OperationContract]
        IList<ReplicationMessage> ContentRequest(IList<KeyValuePair<string, Guid>> ids);
    }

    /// <summary>
    /// One registration of a node's address in a mesh.
    /// </summary>
    [DataContract]
    public class RegistrationEntry
    {
        [DataMember] public string MeshId { get; set; }
        [DataMember] public Guid RegistrationId { get; set; }
        [DataMember] public string EndpointUri { get; set; }
        [DataMember] public List<string> IPAddresses { get; set; }
        [DataMember] public DateTime Expires { get; set; }

        public static RegistrationEntry Create(string meshId, Guid registrationId, PeerNodeAddress address, DateTime expires)
        {
            return new RegistrationEntry
            {
                MeshId = meshId,
                RegistrationId = registrationId,
                EndpointUri = address.EndpointAddress.Uri.ToString(),
                IPAddresses = address.IPAddresses.Select(a => a.ToString()).ToList(),
                Expires = expires
            };
        }

        public PeerNodeAddress ToPeerNodeAddress()
        {
            return new PeerNodeAddress(
                new EndpointAddress(EndpointUri),
                new ReadOnlyCollection<IPAddress>(IPAddresses.Select(IPAddress.Parse).ToList()));
        }
    }

    /// <summary>
    /// Identifies a registration: its mesh and registration id.
    /// </summary>
    [DataContract]
    public class KeyInfo
    {
        [DataMember] public string MeshId { get; set; }
        [DataMember] public Guid RegistrationId { get; set; }
    }

    /// <summary>
    /// The content of a registration sent in answer to a content request.
    /// </summary>
    [DataContract]
    public class ReplicationMessage
    {
        [DataMember] public RegistrationEntry Entry { get; set; }
    }
}
