/*
 * Serves the configured service record document with a vendor content type. When no record is
 * configured it logs a warning and answers 404. Responses are cached under the ServiceRecordCache
 * output cache profile.
 */
using System.Diagnostics;
using System.Net;
using System.Web.Mvc;
using Obrotro.Web.DeliveryServicesProxy.Logging;
using Obrotro.Web.DeliveryServicesProxy.Config;
using Obrotro.Web.Proxy.Utilities;
using Obrotro.Web.StoreProxy.Logging;

namespace Obrotro.Web.StoreProxy.Controllers
{
    using Obrotro.Web.DeliveryServicesProxy.Config.Server;

    public class ServiceRecordController : StoreBaseController
    {
        private const string CONTENT_TYPE = "application/vnd.obrotro.receiver.configure";

        private static readonly TraceSource SrTraceSource = new TraceSource("Obrotro.Web.DeliveryServicesProxy.ServiceRecord");
        private static readonly StoreProxyLogger Logger = new StoreProxyLogger(SrTraceSource);

        [OutputCache(CacheProfile = "ServiceRecordCache", Order = 6)]
        public ActionResult GetDocument()
        {
            SrTraceSource.TraceEvent(TraceEventType.Verbose, 0, "GetDocument: called.");

            ServerSettings settings = Obrotro.Web.DeliveryServicesProxy.ConfigLoader.Configuration.GetServerSettings();
            // Null and empty both count as no record, so an empty configured value also yields 404
            // rather than an empty body.
            if (string.IsNullOrEmpty(settings.ServiceRecord)) //no service records were registered
            {
                Logger.LogNoServiceRecordAvailable();

                return new HttpStatusActionResult(HttpStatusCode.NotFound);
            }
            SrTraceSource.TraceEvent(TraceEventType.Verbose, 0, "GetDocument: returning document: " + settings.ServiceRecord);

            // The record string is sent unparsed, exactly as configured, with CONTENT_TYPE as its
            // media type.
            return this.Content(settings.ServiceRecord, CONTENT_TYPE);
        }
    }
}
