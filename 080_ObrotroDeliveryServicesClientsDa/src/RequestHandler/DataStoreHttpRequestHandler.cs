/*
 * Builds one POST request per data-store operation and hands it to HttpHelpers.ReceiveResponse.
 * Each request carries a DataStoreParametersDto body and the same content type and accept headers.
 * The methods differ only in which DTO fields they fill: none for create, Key and Data for update,
 * and Key alone for retrieve. The HTTP method never tells the operations apart, so only the DTO
 * contents and the caller's URL do.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.DataStore;
using Obrotro.DeliveryServicesClients.Utilities;


namespace Obrotro.DeliveryServicesClients.DataStore.RequestHandler
{
    public class DataStoreHttpRequestHandler : IDataStoreRequestHandler
    {
        /// <summary>
        /// Declares the request body as vendor-specific XML in UTF-8.
        /// </summary>
        private const string CONTENT_TYPE = "application/vnd.obrotro.datastoreparams+xml; charset=utf-8";
        /// <summary>
        /// Asks for the result XML that DataStoreClient deserializes into DataStoreResultDto.
        /// </summary>
        private const string ACCEPT = "application/vnd.obrotro.datastoreresult+xml";

        public WebResponseWrapper CreateDataEntry(string url, Dictionary<string, string> extraHeaders)
        {
            // Left empty, so the create request body names no key and no data.
            var dataStoreParams = new DataStoreParametersDto();

            var requestParameters = new HttpRequestParameters
            {
                Method = "POST",
                Accept = ACCEPT,
                ContentType = CONTENT_TYPE,
                ExtraHeaders = extraHeaders
            };

            // The argument pattern is the same in all three methods; only dataStoreParams changes.
            return HttpHelpers.ReceiveResponse(url, null, requestParameters, dataStoreParams, null, false);
        }


        public WebResponseWrapper UpdateDataEntry(string url, string key, string data, Dictionary<string, string> extraHeaders)
        {
            // Both values go into the body as given; neither is checked for null or emptiness
            // here.
            var dataStoreParams = new DataStoreParametersDto
            {
                Key = key,
                Data = data
            };
            var requestParameters = new HttpRequestParameters
            {
                Method = "POST",
                Accept = ACCEPT,
                ContentType = CONTENT_TYPE,
                ExtraHeaders = extraHeaders
            };

            return HttpHelpers.ReceiveResponse(url, null, requestParameters, dataStoreParams, null, false);
        }

        public WebResponseWrapper RetrieveDataEntry(string url, string key, Dictionary<string, string> extraHeaders)
        {
            // Only Key is set, so Data stays at the DTO's default.
            var dataStoreParams = new DataStoreParametersDto
            {
                Key = key
            };

            var requestParameters = new HttpRequestParameters
            {
                Method = "POST",
                Accept = ACCEPT,
                ContentType = CONTENT_TYPE,
                ExtraHeaders = extraHeaders
            };

            return HttpHelpers.ReceiveResponse(url, null, requestParameters, dataStoreParams, null, false);
        }
    }
}
