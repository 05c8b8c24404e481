namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers
{
    using System;
    using System.Net;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Json;
    using System.Web.Mvc;

    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.DataStore.Contract;
    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.Mvc.Controllers;
    using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
    using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
    using Obrotro.DeliveryServices.ServiceLocator;

    /// <summary>
    /// ClientAssistantController
    /// </summary>
    [OutputCache(CacheProfile = "NoCache")]
    public class ClientAssistantController : BaseMvcController
    {
        /// <summary>
        /// The tracer.
        /// </summary>
        private static readonly Tracer Tracer = Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers.TraceHelper.Tracer;

        /// <summary>
        /// The status success
        /// </summary>
        private const string statusSuccess = "Success";

        /// <summary>
        /// The status failure
        /// </summary>
        private const string statusFailure = "Failure";

        /// <summary>
        /// Reports the extension detection status.
        /// Invoked by the client browser on a GET (will convert to a PUT behind the scenes)
        /// </summary>
        /// <param name="ticket">The ticket.</param>
        /// <param name="protocolVersion">The protocol version.</param>
        /// <param name="hdxVersion">The HDX version.</param>
        /// <param name="hdxIsPassThrough">if set to <c>true</c> [HDX is pass through].</param>
        /// <param name="hdxIsPassThroughVariable">The HDX is pass through variable.</param>
        /// <returns>
        /// Json Success or Failure.
        /// </returns>
        [AcceptVerbs(HttpVerbs.Get)]
        [ControllerExceptionHandler(Order = 1)]
        [OutputCache(CacheProfile = "NoCache")]
        public ActionResult ReportDetectionStatus(
            string ticket,
            string protocolVersion,
            string hdxVersion,
            string hdxIsPassThrough,
            string hdxIsPassThroughVariable)
        {
            // if we have bad or missing data, just return a BadRequest
            if (string.IsNullOrEmpty(ticket)
                || string.IsNullOrEmpty(hdxVersion)
                || string.IsNullOrEmpty(hdxIsPassThrough)
                || string.IsNullOrEmpty(hdxIsPassThroughVariable)
                || protocolVersion != "1")
            {
                return BadRequest();
            }

            try
            {
                // The key names and the & separators form the format that ClientDetector parses,
                // so both sides must stay in step. The values are inserted unescaped.
                string dataString = CreateDetectionStatusData(hdxVersion, hdxIsPassThrough, hdxIsPassThroughVariable);

                Tracer.WriteVerbose(
                    "ClientAssistant: ReportDetectionStatus Ticket:{0} Data:{1}",
                    ticket,
                    dataString);

                // The ticket's existing entry is overwritten with the detection data. A store
                // status other than Success is returned to the browser as a JSON "Failure" with
                // HTTP 200, not as an error code.
                DataStoreResult result = this.GetClient().Update(ticket, dataString);
                bool success = result.Status == Status.Success;

                JsonClientDetectionStatusDto dto = new JsonClientDetectionStatusDto()
                {
                    status = success ? statusSuccess : statusFailure
                };

                // This is logged whenever the call completes, even when the store reported a
                // failure.
                Tracer.WriteVerbose(
                    "ClientAssistant: ReportDetectionStatus Success");

                return new JsonContractResult(dto);
            }
            catch (Exception e)
            {
                Tracer.WriteError("ClientAssistant: ReportDetectionStatus Failed: {0}", e);

                // The exception is rethrown after tracing so the ControllerExceptionHandler
                // attribute can build the response.
                throw;
            }
        }

        /// <summary>
        /// Gets the ica file.
        /// Note that this action is constantly polled by the running ICA Client, so logging each request might cause it to crash!
        /// </summary>
        /// <param name="ticket">The ticket.</param>
        /// <returns>The ICA file or 404 if the ticket timed out</returns>
        [AcceptVerbs(HttpVerbs.Get)]
        [ControllerExceptionHandler(Order = 1)]
        [OutputCache(Duration = 0, Location = System.Web.UI.OutputCacheLocation.Client, VaryByParam = "*")]
        public ActionResult GetIcaFile(string ticket)
        {
            // The context ID links the entry, success, failure and exception events of one request
            // in the AO event log.
            var contextId = this.HttpContext.GetContextID();
            AOLogEventSource.Tracer.EntryTrace(contextId, "ClientAssistantController.GetIcaFile");

            if (string.IsNullOrEmpty(ticket))
            {
                AOLogEventSource.Tracer.TraceErrorMsg(contextId, "ClientAssistantController.GetIcaFile invalid argument: 'ticket' is null or empty.");
                return BadRequest();
            }

            try
            {
                Tracer.WriteVerbose(
                    "ClientAssistant: GetIca ticket:{0}",
                    ticket);

                DataStoreResult result = this.GetClient().Retrieve(ticket);

                // A successful result with empty data is treated the same as a failed one, so the
                // client never receives an empty launch file.
                if (result.Status == Status.Success && !string.IsNullOrEmpty(result.Data))
                {
                    string ica = result.Data;
                    AOLogEventSource.Tracer.GetIcaSuccess(contextId, ticket);
                    Tracer.WriteVerbose(
                        "ClientAssistant: GetIca Success ICA length:{0}",
                        ica.Length);

                    // The store data is sent back as is. The charset in the content type has to
                    // match how the launch file was encoded when it was stored.
                    return this.Content(ica, "application/x-ica; charset=utf-8");
                }
                else
                {
                    AOLogEventSource.Tracer.GetIcaFailure(contextId, ticket, (int)result.Status);
                    Tracer.WriteError(
                        "ClientAssistant: GetIca Failed status:{0} data:{1}",
                        result.Status,
                        result.Data);

                    // A missing or expired ticket produces a 500 response here, not the 404
                    // described in the summary.
                    return new HttpStatusActionResult(HttpStatusCode.InternalServerError);
                }
            }
            catch (Exception e)
            {
                AOLogEventSource.Tracer.GetIcaException(contextId, ticket, e.ToString());
                Tracer.WriteError("ClientAssistant: GetIca Failed: {0}", e);

                throw;
            }
        }

        /// <summary>
        /// Creates the detection status data.
        /// Must be consistent with Obrotro.DeliveryServices.ClientAssistant.ClientDetector
        /// </summary>
        /// <param name="hdxVersion">The HDX version.</param>
        /// <param name="hdxIsPassThrough">if set to <c>true</c> [HDX is pass through].</param>
        /// <param name="hdxIsPassThroughVariable">The HDX is pass through variable.</param>
        /// <returns>The detection status data string.</returns>
        private string CreateDetectionStatusData(string hdxVersion, string hdxIsPassThrough, string hdxIsPassThroughVariable)
        {
            string data = string.Format(
                "HdxVersion={0}&HdxIsPassThrough={1}&HdxIsPassThroughVariable={2}",
                hdxVersion,
                hdxIsPassThrough,
                hdxIsPassThroughVariable);

            return data;
        }

        /// <summary>
        /// Gets the client.
        /// </summary>
        /// <returns>A proxy client</returns>
        private IForwardingDataStore GetClient()
        {
            // A new instance is resolved from the service locator on every call, and the container
            // decides its lifetime.
            var result = ServiceLocation.GetInstance<IForwardingDataStore>();
            return result;
        }

        [DataContract]
        public class JsonClientDetectionStatusDto
        {
            [DataMember]
            public string status { get; set; }
        }

        /// <summary>
        /// Represents a JSON format "contract" per http://www.json.org/ as implemented by DataContractJsonSerializer.
        /// </summary>
        [System.ComponentModel.Localizable(false)]
        public class JsonContractResult : ActionResult
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="JsonContractResult"/> class.
            /// </summary>
            /// <param name="data">Service contract data to be serialized as JSON.</param>
            public JsonContractResult(Object data)
            {
                this.Data = data;
                this.ContentType = "application/json";
            }

            /// <summary>
            /// Gets the data to be serialized.
            /// </summary>
            public object Data { get; private set; }

            /// <summary>
            /// Gets or sets a response content tipe.
            /// </summary>
            public string ContentType { get; internal set; }

            /// <summary>
            /// Executes result (invoked by ASP.NET MVC framework).
            /// </summary>
            /// <param name="context">The controller context.</param>
            public override void ExecuteResult(ControllerContext context)
            {
                // The serializer is built from the runtime type of Data, so a null Data throws
                // here.
                DataContractJsonSerializer serializerJson = new DataContractJsonSerializer(this.Data.GetType());

                var httpResponse = context.HttpContext.Response;

                // trace the serialized data if in verbose tracing mode
                if (Tracer.TraceVerbose)
                {
                    Tracer.WriteVerbose(
                        "Response JSON content:\r\n{0}",
                        GetJsonStringForDebug(serializerJson, this.Data));
                }

                // The content type must be set before anything is written to the output stream.
                httpResponse.ContentType = this.ContentType;

                serializerJson.WriteObject(httpResponse.OutputStream, this.Data);
            }

            /// <summary>
            /// Gets JSON string form the object and serializer; for debugging and tracing purpose only.
            /// </summary>
            /// <param name="serializer">DataContractJsonSerializer.</param>
            /// <param name="data">Data to be serialized.</param>
            /// <returns>The resulting JSON string.</returns>
            private static string GetJsonStringForDebug(DataContractJsonSerializer serializer, object data)
            {
                try
                {
                    using (var ms = new System.IO.MemoryStream())
                    {
                        serializer.WriteObject(ms, data);
                        // The DataContractJsonSerializer writes UTF-8 by default, so decoding the
                        // bytes as UTF-8 gives back the JSON text.
                        return System.Text.Encoding.UTF8.GetString(ms.ToArray());
                    }
                }
                catch (Exception e)
                {
                    Tracer.WriteVerbose("Failed to produce JSON string: {0}", e);
                    // Tracing must never break the response, so a serialization failure here only
                    // gives an empty string. ExecuteResult then serializes again, and any error at
                    // that point is not caught.
                    return string.Empty;
                }
            }
        }
    }
}
