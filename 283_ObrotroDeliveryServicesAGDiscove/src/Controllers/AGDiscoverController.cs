/*
 * Serves the configured discovery URL to GET requests as a plain-text body, or returns 404 when no
 * URL is configured.
 */
using System.Net;
using System.Text;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.AGDiscover.Web.Controllers
{
    public class AGDiscoverController: Controller
    {
        /// <summary>
        /// Passing false omits the UTF-8 byte order mark, so the body holds only the URL's bytes.
        /// </summary>
        private static readonly Encoding encoding = new UTF8Encoding(false);
        
        [AcceptVerbs(HttpVerbs.Get)]
        [ControllerExceptionHandler(Order = 1)]
        public ActionResult Discover()
        {
            // Resolved from the service locator on each request, which yields the instance built
            // by the startup module's factory.
            AGDiscoverConfiguration discoveryConfiguration = ServiceLocation.GetInstance<AGDiscoverConfiguration>();
            string discoverUrl = discoveryConfiguration.DiscoverUrl;

            if ( discoverUrl == null )
            {
                return new HttpStatusActionResult(HttpStatusCode.NotFound);
            }

            return new ContentResult
                   {
                       Content = discoverUrl,
                       ContentType = "text/plain",
                       ContentEncoding = encoding
                   };
        }
    }
}
