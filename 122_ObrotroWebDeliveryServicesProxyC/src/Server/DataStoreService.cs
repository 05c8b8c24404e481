/*
 * Plain holder for three data-store URLs (create, retrieve and update), with no config binding.
 */
namespace Obrotro.Web.DeliveryServicesProxy.Config.Server
{
    public class DataStoreService
    {
        public string DataStoreCreateUrl { get; set; }
        public string DataStoreRetrieveUrl { get; set; }
        public string DataStoreUpdateUrl { get; set; }
    }
}
