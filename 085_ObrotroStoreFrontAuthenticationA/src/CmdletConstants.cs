/*
 * Holds the logging category and event identifier that both cmdlets pass to LogException when a
 * command fails.
 */
namespace Obrotro.StoreFront.Authentication.AccountSelfService
{
    using Obrotro.DeliveryServices.Logging.Attributes;

    [LoggingConstantsClass]
    public static class CmdletConstants
    {
        [LoggingCategory("Obrotro.StoreFront.Authentication.AccountSelfService")]
        public const short StoreFrontCategory = 2861;
        public const short AccountSelfService = 1;
    }
}
