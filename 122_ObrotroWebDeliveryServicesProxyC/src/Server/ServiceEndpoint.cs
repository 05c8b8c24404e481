/*
 * Plain holder for a single service URL string, with no configuration binding.
 */
namespace Obrotro.Web.DeliveryServicesProxy.Config.Server
{
    public class ServiceEndpoint
    {
        public string Url { get; set; }
    }
}
