using Obrotro.DeliveryServices.Logging.Attributes;

namespace Obrotro.StoreFront.Roaming
{
    /// <summary>
    /// Constants for use through out SF
    /// </summary>
    [LoggingConstantsClass]
    public static class CmdletConstants
    {
        /// <summary>
        /// The StoreFront category
        /// </summary>
        [LoggingCategory("Obrotro.StoreFront.Roaming")]
        public const short StoreFrontCategory = 2859;

        #region Error codes

        /// <summary>
        /// Known error code for gateway manipulations (OLD)
        /// </summary>
        public const short GatewayError = 1;

        /// <summary>
        /// Error code for roaming management
        /// </summary>
        public const short RoamingError = 2;

        /// <summary>
        /// Error code for service record retrieval
        /// </summary>
        public const short ServiceRecord = 3;

        /// <summary>
        /// Error code for staurl resolution
        /// </summary>
        public const short StaResolutionError = 4;


        /// <summary>
        /// Error code for Netscaler configuration
        /// </summary>
        public const short NetScalerConfigurationError = 5;

        /// <summary>
        /// Error code for STA configuration update
        /// </summary>
        public const short StaConfigurationUpdateError = 6;

        /// <summary>
        /// Error code for Netscaler configuration import
        /// </summary>
        public const short NetScalerConfigurationImportError = 6;

        /// <summary>
        /// Error code for cas configuration retrieval
        /// </summary>
        public const short CasConfigurationGetError = 7;

        /// <summary>
        /// Error code for cas configuration import
        /// </summary>
        public const short CasConfigurationImportError = 8;

        /// <summary>
        /// Error code for cas configuration removal
        /// </summary>
        public const short CasConfigurationRemoveError = 9;

        #endregion Error codes
    }
}
