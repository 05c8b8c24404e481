/*
 * Carries one keyed subscription entry between replication peers.
 */
using System.ServiceModel;

namespace Obrotro.DeliveryServices.SubscriptionsStore.Replication.Service
{
    [MessageContract]
    public class ReplicationMessage
    {
        [MessageBodyMember]
        public string Key;

        [MessageBodyMember]
        public SubscriptionEntry Entry;

        /// <summary>
        /// Starts at one, so the peer channel delivers the message only to direct neighbours.
        /// </summary>
        [PeerHopCount]
        public int hops = 1;
    }
}
