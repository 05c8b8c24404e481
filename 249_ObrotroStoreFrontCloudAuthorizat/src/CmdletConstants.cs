using Obrotro.DeliveryServices.Logging.Attributes;

namespace Obrotro.StoreFront.Cloud.Authorization
{
    /// <summary>
    /// Constants related to Add/Remove-CloudServiceAuthorization cmdlets
    /// </summary>
    [LoggingConstantsClass]
    public static class CmdletConstants
    {
        /// <summary>
        /// Log category
        /// </summary>
        [LoggingCategory("Obrotro.StoreFront.Cloud.Authorization")]
        public const short StoreFrontCategory = 2872;

        /// <summary>
        /// Error type for deployment exceptions
        /// </summary>
        public const short DeploymentError = 1;

        /// <summary>
        /// Error type for removal exceptions
        /// </summary>
        public const short RemovalError = 2;
    }
}
