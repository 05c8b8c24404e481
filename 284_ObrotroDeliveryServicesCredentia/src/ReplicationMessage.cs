/*
 * Message contract that carries one wallet record and a deletion flag through replication content
 * responses.
 */
using System;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Obrotro.DeliveryServices.CredentialWallet.Contract;

namespace Obrotro.DeliveryServices.CredentialWallet.InMemory.Contract
{
    [MessageContract]
    public class ReplicationMessage
    {
        [MessageBodyMember]
        public WalletRecord WalletRecordEntry; 
        [MessageBodyMember]
        public Boolean Deleted;

        /// <summary>
        /// The peer channel decrements this count at each hop and stops forwarding at zero, so a
        /// value of 1 reaches direct neighbours only.
        /// </summary>
        [PeerHopCount]
        public int hops = 1;
    }
}
