/*
 * Two POST actions run a ticket-based client detection exchange through a data store service.
 * GetDetectionTicket asks the data store to create an entry and returns its key as the ticket,
 * along with a postback URL and the server protocol version. GetDetectionStatus reads the entry
 * for that ticket. It replies Waiting until detection data is present, then Success with the HDX
 * fields parsed from it. Both actions build a new DataStoreClient per call and forward selected
 * request headers. They turn any exception from the data store step into a logged bare 500.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Web.Mvc;
using Obrotro.DeliveryServicesClients.DataStore;
using Obrotro.DeliveryServicesClients.Utilities;
using Obrotro.Web.DeliveryServicesProxy.Config.Server;
using Obrotro.Web.DeliveryServicesProxy.Logging;
using Obrotro.Web.DeliveryServicesProxy;
using Obrotro.Web.JsonDataContract;
using Obrotro.Web.Proxy.Filters;
using Obrotro.Web.Proxy.Utilities;
using Obrotro.Web.StoreProxy.Helpers;

namespace Obrotro.Web.DeliveryServicesProxy.Controllers
{
    [IsUsingHttps]
    [CsrfToken]
    [DiscoveryComplete]
    [OutputCache(CacheProfile = "NoCache")]
    public class ClientAssistantController : Controller
    {
        /// <summary>
        /// Same trace source name as in HomeController, so both controllers trace under one source.
        /// </summary>
        private static readonly TraceSource HomeTraceSource = new TraceSource("Obrotro.Web.DeliveryServicesProxy.Home");
        private static readonly WebReceiverLogger Logger = new WebReceiverLogger(HomeTraceSource);
        
        /// <summary>
        /// These exact strings are the only values these actions put in the JSON status field.
        /// </summary>
        private const string STATUS_SUCCESS = "Success";
        private const string STATUS_FAILURE = "Failure";
        private const string STATUS_WAITING = "Waiting";
        
        /// <summary>
        /// Keys looked up in the query-string-encoded data stored under a ticket.
        /// </summary>
        private const string HDX_VERSION = "HdxVersion";
        private const string HDX_IS_PASSTHROUGH = "HdxIsPassThrough";
        private const string HDX_IS_PASSTHROUGH_VARIABLE = "HdxIsPassThroughVariable";
        
        /// <summary>
        /// Sent as serverProtocolVersion with every successful ticket.
        /// </summary>
        private const string SERVER_PROTOCOL_VERSION = "1";

        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult GetDetectionTicket()
        {
            Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.DataStore.DataStoreResultDto createDataEntryResult;
            var jsonClientDetectionTicket = new JsonClientDetectionTicketDto();

            try
            {
                // A fresh client per request; nothing from the data store is kept between calls.
                var dataStoreClient = new DataStoreClient();
                string dataStoreCreateUrl = ServerSettings.DataStoreService.DataStoreCreateUrl;
                // The headers chosen by HeadersHelper from this request go along with the data
                // store call.
                Dictionary<string, string> headersToForward = HeadersHelper.GetHeadersToForwardToDS(Request);
                createDataEntryResult = dataStoreClient.CreateDataEntry(dataStoreCreateUrl, headersToForward);
            }
            catch (Exception exception)
            {
                Logger.LogDataStoreFailure(exception);
                // The settings lookup sits inside the try as well, so a configuration failure also
                // ends here as a 500 with no JSON body.
                return new HttpStatusActionResult(HttpStatusCode.InternalServerError);
            }

            // A null result, any status other than Success, or a result without a key all
            // count as failure. The client gets a 200 JSON reply with status "Failure" rather than
            // an HTTP error, so it can tell a refused ticket from a broken service.
            if (createDataEntryResult == null || createDataEntryResult.Status != Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.DataStore.DataStoreResultStatus.Success || createDataEntryResult.KeySpecified == false)
            {
                jsonClientDetectionTicket.status = STATUS_FAILURE;
                return new JsonContractResult(jsonClientDetectionTicket);
            }
            
            // Key, StaTicket and PostbackUrl are copied from the data store result unchanged.
            jsonClientDetectionTicket.status = STATUS_SUCCESS;
            jsonClientDetectionTicket.clientDetectionTicket = createDataEntryResult.Key;
            jsonClientDetectionTicket.clientDetectionStaTicket = createDataEntryResult.StaTicket;
            jsonClientDetectionTicket.serverProtocolVersion = SERVER_PROTOCOL_VERSION;
            jsonClientDetectionTicket.postbackUrl = createDataEntryResult.PostbackUrl;

            return new JsonContractResult(jsonClientDetectionTicket);
        }

        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult GetDetectionStatus(string ticket)
        {
            // A null or empty ticket gets a 400 before the data store is contacted.
            if (string.IsNullOrEmpty(ticket))
            {
                return new HttpStatusCodeResult(HttpStatusCode.BadRequest);
            }

            var jsonClientDetectionStatus = new JsonClientDetectionStatusDto();
            Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.DataStore.DataStoreResultDto retrieveDataEntryResult;

            try
            {
                var dataStoreClient = new DataStoreClient();
                string dataStoreRetrieveUrl = ServerSettings.DataStoreService.DataStoreRetrieveUrl;
                Dictionary<string, string> headersToForward = HeadersHelper.GetHeadersToForwardToDS(Request);
                retrieveDataEntryResult = dataStoreClient.RetrieveDataEntry(dataStoreRetrieveUrl, ticket, headersToForward);
            }
            catch (Exception exception)
            {
                Logger.LogDataStoreFailure(exception);
                return new HttpStatusActionResult(HttpStatusCode.InternalServerError);
            }

            // The stored entry decides the reply. Success means the client has posted its
            // detection data. NoData means the ticket exists but nothing has arrived yet, so
            // the client should poll again. Any other status is a failure.
            switch (retrieveDataEntryResult.Status)
            {
                case Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.DataStore.DataStoreResultStatus.Success:
                    // ParseQueryString decodes the stored data, e.g.
                    // "HdxVersion=1&HdxIsPassThrough=true" gives hdxVersion "1", hdxIsPassThrough
                    // "true" and, since the key is absent, a null hdxIsPassThroughVariable.
                    var data = System.Web.HttpUtility.ParseQueryString(retrieveDataEntryResult.Data);
                    jsonClientDetectionStatus.status = STATUS_SUCCESS;
                    jsonClientDetectionStatus.hdxVersion = data[HDX_VERSION];
                    jsonClientDetectionStatus.hdxIsPassThrough = data[HDX_IS_PASSTHROUGH];
                    jsonClientDetectionStatus.hdxIsPassThroughVariable = data[HDX_IS_PASSTHROUGH_VARIABLE];
                    break;
                case Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.DataStore.DataStoreResultStatus.NoData:
                    jsonClientDetectionStatus.status = STATUS_WAITING;
                    break;
                default:
                    jsonClientDetectionStatus.status = STATUS_FAILURE;
                    break;
            }

            return new JsonContractResult(jsonClientDetectionStatus);
        }

        /// <summary>
        /// Each access calls GetServerSettings again rather than keeping a copy in the controller.
        /// </summary>
        protected ServerSettings ServerSettings
        {
            get { return ConfigLoader.Configuration.GetServerSettings(); }
        }
    }
}
