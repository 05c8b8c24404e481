namespace Obrotro.DeliveryServices.DazzleResources.Subscription.Models
{
    /// <summary>
    /// Conflict reasons returned by the data store.
    /// </summary>
    /// <remarks>
    /// These are consistent values between this client and server, for any clients to use.
    /// </remarks>
    public static class ConflictReasons
    {
        /// <summary>
        /// Gets the general data store conflict reason string.
        /// </summary>
        public static readonly string GeneralDataStoreConflict = "GeneralDataStoreConflict";

        /// <summary>
        /// Gets the missing subscription conflict reason string.
        /// </summary>
        public static readonly string MissingSubscription = "MissingSubscription";

        /// <summary>
        /// Gets the invalid subscription state conflict reason string.
        /// </summary>
        public static readonly string ConflictingSubscriptionState = "ConflictingSubscriptionState";

        /// <summary>
        /// Gets the general workflow conflict reason string.
        /// </summary>
        public static readonly string GeneralWorkflowConflict = "GeneralWorkflowConflict";

        /// <summary>
        /// Gets the conflict reason of the maximum specified subscription properties size.
        /// </summary>
        public static readonly string PropertiesSizeLimitExceeded = "PropertiesSizeLimitExceeded";
    }
}
