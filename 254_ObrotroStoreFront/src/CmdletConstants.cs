/*
 * Defines numeric identifiers for logging: one trace category tagged with a category name, and
 * short event codes grouped by the kind of operation they report.
 */
namespace Obrotro.StoreFront {
    using Obrotro.DeliveryServices.Logging.Attributes;

    [LoggingConstantsClass]
    public static class CmdletConstants {
        #region Trace categories

        /// <summary>
        /// The attribute associates the name "Obrotro.StoreFront" with this category value for the
        /// logging framework.
        /// </summary>
        [LoggingCategory("Obrotro.StoreFront")]
        public const short StoreFrontCategory = 2852;

        public const short GatewayError = 1;

        public const short RoamingError = 2;

        public const short ServerGroupError = 3;

        public const short DeploymentError = 4;

        public const short FeatureError = 5;

        public const short ServiceError = 6;

        public const short PeerResolution = 7;

        public const short ServiceMonitor = 8;

        public const short SubscriptionStore = 9;

        public const short FeatureStateError = 10;

        public const short DiagnosticError = 11;

        /// <summary>
        /// The codes jump from 11 to 20, so the named HMAC operations form their own block starting
        /// at 20.
        /// </summary>
        public const short GetNamedHmac = 20;

        public const short UpdateNamedHmac = 21;

        public const short AddNamedHmac = 22;

        public const short RemoveNamedHmac = 23;

        #endregion Trace categories
    }
}
