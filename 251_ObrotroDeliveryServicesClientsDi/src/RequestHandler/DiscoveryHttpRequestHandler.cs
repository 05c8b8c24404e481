using System.Linq;
using Obrotro.DeliveryServicesClients.Utilities;
using Obrotro.DeliveryServices.StoreServiceRecord.Web;
using System.Net;

namespace Obrotro.DeliveryServicesClients.Discovery.RequestHandler
{
    internal class DiscoveryHttpRequestHandler : IDiscoveryRequestHandler
    {
        /// <summary>
        /// Function to retrieve a discovery document from the specified URL 
        /// </summary>
        /// <param name="url">URL of discovery document</param>
        /// <returns>Web response wrapper that contains the contents of the document </returns>
        public WebResponseWrapper GetDocument(string url)
        {
            // Only GET is issued, with the discovery MIME type in Accept; no body and no cookie
            // container are passed.
            var responseWrapper = HttpHelpers.ReceiveResponse(url, (string)null,
                new HttpRequestParameters() { Method = "GET", Accept = MimeTypes.DiscoveryDocument }, (object)null, (CookieContainer)null, false);
            return responseWrapper;
        }
    }
}
