/*
 * Contract for the callbacks a replication participant gets when its channel comes online, goes
 * offline or faults, plus the instance context and channel factory it holds.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Obrotro.DeliveryServices.CredentialWallet.InMemory.Contract
{
    public interface IReplicationNotification
    {
        InstanceContext InstanceContext { get; set; }

        IChannelFactory<IReplicationChannel> ChannelFactory { get; set; }

        void OnOnline( object sender, EventArgs e );
        void OnOffline( object sender, EventArgs e );
        void OnFaulted( object sender, EventArgs e );
    }
}
