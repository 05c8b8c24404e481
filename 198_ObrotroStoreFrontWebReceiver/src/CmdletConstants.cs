/*
 * Holds the fixed logging category and the per-area logging codes that the WebReceiver cmdlets
 * pass to LogException.
 */
namespace Obrotro.StoreFront.WebReceiver
{
    using Obrotro.DeliveryServices.Logging.Attributes;

    [LoggingConstantsClass]
    public class CmdletConstants
    {
        [LoggingCategory("Obrotro.StoreFront.WebReceiver")]
        public const short StoreFrontCategory = 2855;

        /// <summary>
        /// Each cmdlet in these files logs with this code together with StoreFrontCategory.
        /// </summary>
        public const short WebReceiverService = (short) 1;
        public const short FeaturedAppGroups = (short) 2;
        public const short ClientPlugins = (short) 3;
        public const short DesktopAppliance = (short) 4;
        public const short Authentication = (short) 5;
        public const short Style = (short) 6;
    }
}
