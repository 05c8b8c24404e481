namespace Obrotro.StoreFront.Stores.MultiSite
{
    using Obrotro.DeliveryServices.Logging.Attributes;

    /// <summary>
    /// Constant values used by CmdLets
    /// </summary>
    [LoggingConstantsClass]
    public static class CmdletConstants
    {
        /// <summary>
        /// Category of log message used by cmdlets.
        /// </summary>
        [LoggingCategory("Obrotro.StoreFront.Stores.MultiSite")]
        public const short StoreFrontCategory = 2867;

        /// <summary>
        /// Event ID used when logging multi-site cmdlet failures.
        /// </summary>
        public const short MultiSite = 1;
    }
}
