/*
 * Hands out one STA client per STA group, creating it with the shared IOConfig on first request
 * and returning the cached one afterwards.
 */
using System.Collections.Concurrent;
using com.obrotro.wing.config;

namespace com.obrotro.wing.core.xmlclient
{
    public class WingStaClientFactory : IWingStaClientFactory
    {
        private readonly IOConfig ioConfig;
        private readonly ConcurrentDictionary<STAGroup, STAClientImpl> staClients = new ConcurrentDictionary<STAGroup, STAClientImpl>();

        public WingStaClientFactory(IOConfig ioConfig)
        {
            this.ioConfig = ioConfig;
        }

        public IStaClient Create(STAGroup staGroup)
        {
            // Under contention GetOrAdd may run the factory more than once, but only one instance
            // is stored and returned to every caller.
            return staClients.GetOrAdd(staGroup, CreateStaClientImpl);
        }

        private STAClientImpl CreateStaClientImpl(STAGroup staGroup)
        {
            return new STAClientImpl(ioConfig, staGroup);
        }
    }
}
