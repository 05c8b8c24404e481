/*
 * A list of client addresses that can be deep-copied: Clone builds a new map and adds a Clone of
 * each entry, keeping their order.
 */
using System.Collections.Generic;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Store
{
    public class ClientAddressMap : List<ClientAddress>, IConfigObject
    {
        public ClientAddressMap Clone()
        {
            var clonedAddresses = new ClientAddressMap();
            ForEach(addr => clonedAddresses.Add(addr.Clone()));
            return clonedAddresses;
        }
    }
}
