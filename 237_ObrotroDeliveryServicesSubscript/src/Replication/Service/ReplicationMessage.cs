using System.ServiceModel;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Replication.Service
{
    /// <summary>
    /// A setting sent to the peers in answer to their content request.
    /// </summary>
    [MessageContract]
    public class ReplicationMessage
    {
        [MessageBodyMember]
        public string Key;

        [MessageBodyMember]
        public SettingEntry Entry;

        [PeerHopCount]
        public int hops = 1;
    }
}
