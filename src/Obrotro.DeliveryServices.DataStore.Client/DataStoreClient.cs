// The suite's forwarding data store client (Obrotro.DeliveryServices.DataStore.Client, held by no part), written from
// 042's callers: each call opens a channel to the configured endpoint, makes the call and closes it.
namespace Obrotro.DeliveryServices.DataStore.Client
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using Obrotro.DeliveryServices.DataStore.Contract;
    using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;
    using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

    public class DataStoreClient : ClientProxyBase35<IClientEndpoint, IForwardingDataStore>, IForwardingDataStore
    {
        public DataStoreClient(IClientEndpoint endpoint)
            : base(endpoint)
        {
            if (endpoint == null)
            {
                throw new ArgumentNullException("endpoint");
            }
        }

        public DataStoreResult Create(string data, string hint)
        {
            return this.Call(proxy => proxy.Create(data, hint));
        }

        public DataStoreResult Retrieve(string key)
        {
            return this.Call(proxy => proxy.Retrieve(key));
        }

        public DataStoreResult Update(string key, string data)
        {
            return this.Call(proxy => proxy.Update(key, data));
        }

        protected override ClientBase<IForwardingDataStore> CreateClient(IClientEndpoint endpoint)
        {
            return new Proxy(endpoint.GetBinding(), new EndpointAddress(endpoint.Uri));
        }

        private DataStoreResult Call(Func<IForwardingDataStore, DataStoreResult> call)
        {
            var proxy = (Proxy)this.GetClientProxy(this.ClientSettings);
            try
            {
                var result = call(proxy);
                proxy.Close();
                return result;
            }
            finally
            {
                if (proxy.State != CommunicationState.Closed)
                {
                    proxy.Abort();
                }
            }
        }

        private class Proxy : ClientBase<IForwardingDataStore>, IForwardingDataStore
        {
            public Proxy(Binding binding, EndpointAddress address)
                : base(binding, address)
            {
            }

            public DataStoreResult Create(string data, string hint) => this.Channel.Create(data, hint);

            public DataStoreResult Retrieve(string key) => this.Channel.Retrieve(key);

            public DataStoreResult Update(string key, string data) => this.Channel.Update(key, data);
        }
    }
}
