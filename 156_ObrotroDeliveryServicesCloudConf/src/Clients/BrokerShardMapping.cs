/*
 * Plain data-transfer shapes for shard, store, controller, storefront and gateway entries. Counts
 * and flags such as StoreCount, UseGatewayService and UseTwoFactorAuth are held as strings, so
 * whoever reads these objects must convert them to numbers or booleans.
 */
namespace Obrotro.DeliveryServices.Cloud.ConfigurationSync.Service.Clients
{
    public class CdsShardDto
    {
        public string StoreCount { get; set; }

        public string StoreType { get; set; }

        public string RoutingTemplateUri { get; set; }
    }

    public class CdsStoreDto
    {
        public string Store { get; set; }

        public string CustomerId { get; set; }

        public string ExternalHostname { get; set; }

        public string CustomerGuid { get; set; }

        /// <summary>
        /// Left null unless set, so a store entry without controllers has no array at all.
        /// </summary>
        public CdsControllerDto[] Controllers { get; set; }

        public string CustomerControlPlane { get; set; }

        public string UseGatewayService { get; set; }

        public string UseTwoFactorAuth { get; set; }
    }

    public class CdsControllerDto
    {
        public string[] Hosts { get; set; }

        public string Type { get; set; }

        public string Product { get; set; }

        public string RestrictPoPs { get; set; }

        public string Guid { get; set; }
    }

    public class CdsStoreFrontDto
    {
        public string BaseDomain { get; set; }

        public string RoutingTemplateUri { get; set; }
    }

    public class CdsGatewayServiceDto
    {
        public string BaseUrl { get; set; }
    }
}
