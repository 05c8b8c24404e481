/*
 * Sends data-store requests through a request handler and turns each response's Contents into a
 * DataStoreResultDto by XML deserialization. The constructor fixes the handler to the HTTP
 * implementation, so every instance talks over HTTP. The three public methods differ only in which
 * handler call they make and whether they pass a key and data.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.DataStore;
using Obrotro.DeliveryServicesClients.DataStore.RequestHandler;
using Obrotro.DeliveryServicesClients.Utilities;


namespace Obrotro.DeliveryServicesClients.DataStore
{
    public class DataStoreClient
    {
        public DataStoreClient()
        {
            RequestHandler = new DataStoreHttpRequestHandler();
        }

        /// <summary>
        /// Assigned only in the constructor; the private setter keeps outside code from swapping
        /// it.
        /// </summary>
        private IDataStoreRequestHandler RequestHandler { get; set; }

        /// <summary>
        /// Sends only the URL and headers, with no key or data; the result comes from the response
        /// Contents.
        /// </summary>
        public DataStoreResultDto CreateDataEntry(string serviceUrl,  Dictionary<string, string> extraHeaders)
        {
            return Serialization.DeserializeXml<DataStoreResultDto>(RequestHandler.CreateDataEntry(serviceUrl, extraHeaders).Contents, true);
        }

        public DataStoreResultDto UpdateDataEntry(string serviceUrl, string key, string data, Dictionary<string, string> extraHeaders)
        {
            return Serialization.DeserializeXml<DataStoreResultDto>(RequestHandler.UpdateDataEntry(serviceUrl, key, data, extraHeaders).Contents, true);
        }

        public DataStoreResultDto RetrieveDataEntry(string serviceUrl, string key, Dictionary<string, string> extraHeaders)
        {
            return Serialization.DeserializeXml<DataStoreResultDto>(RequestHandler.RetrieveDataEntry(serviceUrl, key, extraHeaders).Contents, true);
        }
    }
}
