/*
 * Holds the logging category and numeric code-area identifiers that the Explicit authentication
 * cmdlets pass to LogException when they report failures.
 */
namespace Obrotro.StoreFront.Authentication.Explicit
{
    using Obrotro.DeliveryServices.Logging.Attributes;

    [LoggingConstantsClass]
    public static class CmdletConstants
    {
        // Logging Categories
        [LoggingCategory("Obrotro.StoreFront.Authentication.Explicit")]
        public const short StoreFrontCategory = 2858;

        // Code Area Constants
        public const short AGBasicAuthentication = 1;
        /// <summary>
        /// The code area that the catch block of each cmdlet in this namespace logs under.
        /// </summary>
        public const short ExplicitAuthentication = 2;
        public const short AuthenticationService = 3;
        public const short Protocols = 4;
    }
}
