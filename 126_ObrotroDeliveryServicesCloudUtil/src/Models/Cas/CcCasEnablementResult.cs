/*
 * Bundles the HTTP status of a CAS enablement call with its configuration and error models.
 */
using System.Net;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Cas
{
    public class CcCasEnablementResult
    {
        public HttpStatusCode CasStatusCode { get; set; }
        public CcCasEnablementConfiguration EnablementConfiguration { get; set; }
        public CcCasEnablementError EnablementError { get; set; }
    }
}
