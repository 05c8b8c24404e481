/*
 * Forwards data store updates and lookups to a remote WCF service, sending each call through one
 * helper that retries communication failures and traces them.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Obrotro.DeliveryServices.DataStore.Contract;
using Obrotro.DeliveryServices.DataStore.Helpers;
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.DataStore.Client
{
    public class RemoteDataStoreClientProxy : ClientBase<IRemoteDataStore>, IRemoteDataStore
    {
        private static readonly Tracer Tracer = DataStoreTracer.Tracer;
        /// <summary>
        /// Total attempts per call, not extra retries: 2 means one try plus one retry.
        /// </summary>
        private const int wcfRetries = 2;

        public RemoteDataStoreClientProxy()
        {
        }

        public RemoteDataStoreClientProxy(Binding binding, EndpointAddress endpointAddress)
            : base(binding, endpointAddress)
        {
        }

        public DataStoreResult Update(string key, string data)
        {
            return CallWithRetries(() => Channel.Update(key, data));
        }


        public DataStoreResult Retrieve(string key)
        {
            return CallWithRetries(() => Channel.Retrieve(key));
        }

        /// <summary>
        /// Only CommunicationException is caught and traced; any other exception reaches the caller
        /// on the first attempt.
        /// </summary>
        private static T CallWithRetries<T>(Func<T> channelFunc)
        {
            for (var i = 0; i < wcfRetries; ++i)
            {
                try
                {
                    return channelFunc();
                }
                catch (CommunicationException e)
                {
                    Tracer.WriteError(
                        "LocalDataStoreClientProxy.CallWithRetries ({0}) The following WCF fault occurred: {1}",
                        channelFunc.Method.Name, e);
                }
            }
            // Reached only after every attempt failed, so callers get default(T) rather than an
            // exception.
            return default(T);
        }
    }
}
