/*
 * Plain holder for one endpoint URL string, with no configuration binding.
 */
namespace Obrotro.Web.DeliveryServicesProxy.Config.Server
{
    public class EndpointsService
    {
        public string Url { get; set; }
    }
}
