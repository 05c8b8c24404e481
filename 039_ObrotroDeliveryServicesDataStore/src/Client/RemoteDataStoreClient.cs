using System;
using System.ServiceModel;
using Obrotro.DeliveryServices.DataStore.Contract;
using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.DataStore.Client
{
    /// <summary>
    /// Client of a remote DataStore service: each call opens a proxy on the endpoint and closes it.
    /// </summary>
    public class RemoteDataStoreClient : ClientProxyBase35<IClientEndpoint, IRemoteDataStore>, IRemoteDataStore
    {
        public RemoteDataStoreClient(IClientEndpoint endpoint)
            : base(endpoint)
        {
            if (endpoint == null)
            {
                throw new ArgumentNullException("endpoint");
            }
        }

        public DataStoreResult Retrieve(string key)
        {
            return Call(proxy => proxy.Retrieve(key));
        }

        public DataStoreResult Update(string key, string data)
        {
            return Call(proxy => proxy.Update(key, data));
        }

        public override string ToString()
        {
            return ClientSettings.Uri.ToString();
        }

        protected override ClientBase<IRemoteDataStore> CreateClient(IClientEndpoint endpoint)
        {
            return new RemoteDataStoreClientProxy(endpoint.GetBinding(), new EndpointAddress(endpoint.Uri));
        }

        private DataStoreResult Call(Func<RemoteDataStoreClientProxy, DataStoreResult> call)
        {
            var proxy = (RemoteDataStoreClientProxy)GetClientProxy(ClientSettings);
            try
            {
                var result = call(proxy);
                if (proxy.State == CommunicationState.Opened)
                {
                    proxy.Close();
                }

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
    }
}
