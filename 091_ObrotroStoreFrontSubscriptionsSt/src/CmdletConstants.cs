namespace Obrotro.StoreFront.SubscriptionsStore
{
    using Obrotro.DeliveryServices.Logging.Attributes;

    /// <summary>
    /// Logging constants used by Store Service.
    /// </summary>
    [LoggingConstantsClass]
    public static class CmdletConstants
    {
        /// <summary>
        /// The Store Service category.
        /// </summary>
        [LoggingCategory("Obrotro.StoreFront.SubscriptionsStoreService")]
        public const short StoreFrontCategory = 2856;

        /// <summary>
        /// The Store Subscriptions category.
        /// </summary>
        public const short SubscriptionStore = 3;
    }
}
