/*
 * Holds numeric logging identifiers: the attribute maps category 2854 to the
 * "Obrotro.StoreFront.Stores" name, and the short values below it act as per-area codes, such as
 * StoreService, which GetStoreService passes together with StoreFrontCategory when it logs an
 * exception.
 */
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.StoreFront.Stores.Properties;

namespace Obrotro.StoreFront.Stores
{
    [LoggingConstantsClass]
    public static class CmdletConstants
    {
        [LoggingCategory("Obrotro.StoreFront.Stores")]
        public const short StoreFrontCategory = 2854;

        public const short StoreService = 1;

        public const short EnumerationSettings = 2;

        public const short LaunchSettings = 3;

        public const short Farms = 4;

        public const short Multisite = 5;

        public const short Pna = 6;

        public const short Gateways = 7;

        public const short SubscriptionStore = 8;

        public const short StoreSubscriptionSettings = 9;

        public const short CloudGatewayService = 10;

        public const short SessionManager = 11;

        public const short EnableDelegation = 12;

        public const short DisableDelegation = 13;
    }
}
