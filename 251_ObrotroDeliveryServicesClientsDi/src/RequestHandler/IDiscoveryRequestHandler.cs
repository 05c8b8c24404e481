using System.Linq;
using Obrotro.DeliveryServicesClients.Utilities;

namespace Obrotro.DeliveryServicesClients.Discovery.RequestHandler
{
    /// <summary>
    /// Implementations supply the raw response so DiscoveryClient can parse it.
    /// </summary>
    public interface IDiscoveryRequestHandler
    {
        /// <summary>
        /// Function to retrieve a discovery document from the specified URL. 
        /// </summary>
        /// <param name="url">URL of discovery document</param>
        /// <returns>Web response wrapper that contains the contents of the document</returns>
        WebResponseWrapper GetDocument(string url);
    }
}
