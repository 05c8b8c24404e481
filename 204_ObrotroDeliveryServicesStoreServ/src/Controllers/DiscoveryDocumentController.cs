/*
 * Serves the discovery document for HTTP GET requests. It takes the DiscoveryConfiguration that
 * the service locator built, answers 404 when no discovery data was loaded, and otherwise writes
 * that data as XML under a content type picked from the request's Accept types.
 */
using System.Net;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Mvc.Controllers;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
using Obrotro.DeliveryServices.Mvc.Utilities;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.StoreServiceRecord.Web.Controllers
{
    /// <summary>
    /// Returns the service discovery document.
    /// </summary>
    public class DiscoveryDocumentController : BaseMvcController
    {
        /// <summary>
        /// Gives DiscoveryDocument
        /// </summary>
        /// <returns>return action result.</returns>
        [AcceptVerbs(HttpVerbs.Get)]
        [ControllerExceptionHandler(Order = 1)]
        public ActionResult GetDiscoveryDocument()
        {
            var discoveryConfiguration = ServiceLocation.GetInstance<DiscoveryConfiguration>();
            var discovery = discoveryConfiguration.Discovery;
            // Discovery is null when the parser found no usable discovery section.
            if (discovery == null)
            {
                return new HttpStatusActionResult(HttpStatusCode.NotFound);
            }
            var contentHelper = new ContentTypeHelper(HttpContext.Request);
            // Clients that accept the discovery type get it; every other client gets the
            // provisioning-file type. The XML body is the same in both cases.
            var contentType = contentHelper.AcceptableContentTypes.Contains(MimeTypes.DiscoveryDocument) ? MimeTypes.DiscoveryDocument : MimeTypes.ProvisioningFile;

            return new XmlResult
            {
                ContentType = contentType,
                Data = discovery
            };
        }
    }
}
