/*
 * Declares the three data-store operations DataStoreClient calls. Each returns the raw
 * WebResponseWrapper, and the caller decides how to read its Contents.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServicesClients.Utilities;

namespace Obrotro.DeliveryServicesClients.DataStore.RequestHandler
{
    public interface IDataStoreRequestHandler
    {
        WebResponseWrapper CreateDataEntry(string url, Dictionary<string, string> extraHeaders);
        WebResponseWrapper UpdateDataEntry(string url, string key, string data, Dictionary<string, string> extraHeaders);
        WebResponseWrapper RetrieveDataEntry(string url, string key, Dictionary<string, string> extraHeaders);
    }


}
